/*
 * Keeps app state in the cross-platform settings store: a flag for whether the presentation was
 * shown, plus two model objects saved as JSON text under keys equal to their property names. Each
 * read deserializes a new object, so edits to it persist only when the property is assigned again.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Cydelia.App.Models;

namespace Cydelia.App.Utils
{
    public static class Settings
    {
        /// <summary>
        /// Looked up on every access rather than cached.
        /// </summary>
        private static ISettings AppSettings => CrossSettings.Current;

        public static bool ApresentacaoExibida
        {
            get => AppSettings.GetValueOrDefault(nameof(ApresentacaoExibida), false);
            set => AppSettings.AddOrUpdateValue(nameof(ApresentacaoExibida), value);
        }

        public static ContaCliente ContaCliente
        {
            get
            {
                try
                {
                    // A missing key gives null and returns null below; malformed stored JSON
                    // throws and the catch also returns null.
                    string _userJson = AppSettings.GetValueOrDefault(nameof(ContaCliente), (string)null);

                    if (!string.IsNullOrEmpty(_userJson))
                        return JsonConvert.DeserializeObject<ContaCliente>(_userJson);
                    else
                        return null;
                }
                catch
                {
                    return null;
                }
            }
            set 
            {
                // Assigning null stores the text "null", which reads back as null.
                string _userJson = JsonConvert.SerializeObject(value);
                AppSettings.AddOrUpdateValue(nameof(ContaCliente), _userJson);
            }
        }

        public static Cliente Cliente
        {
            get
            {
                try
                {
                    // Same read path as ContaCliente, under its own key.
                    string _userJson = AppSettings.GetValueOrDefault(nameof(Cliente), (string)null);

                    if (!string.IsNullOrEmpty(_userJson))
                        return JsonConvert.DeserializeObject<Cliente>(_userJson);
                    else
                        return null;
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                string _userJson = JsonConvert.SerializeObject(value);
                AppSettings.AddOrUpdateValue(nameof(Cliente), _userJson);
            }
        }
    }
}
