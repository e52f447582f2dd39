// Stands in for Jarvis.Components.Xamarin.Forms: MaterialPicker, a list of texts to choose one from, often an enum's descriptions.
using System;
using System.Collections.Generic;
using System.Linq;
using Jarvis.Components.Xamarin.Forms.Events;
using Jarvis.Utils;
using Xamarin.Forms;

namespace Jarvis.Components.Xamarin.Forms.Views
{
    public class MaterialPicker : View
    {
        object selectedItem;
        string alertText;
        bool alertIsVisible;

        public event EventHandler<PickerEventArgs> SelectedItemChanged;

        public string Title { get; set; }
        public Color TitleColor { get; set; }
        public IList<string> Items { get; } = new List<string>();
        public string AlertText { get => alertText; set => SetProperty(ref alertText, value); }
        public bool AlertIsVisible { get => alertIsVisible; set => SetProperty(ref alertIsVisible, value); }

        public object SelectedItem
        {
            get => selectedItem;
            set
            {
                AlertIsVisible = false;
                if (SetProperty(ref selectedItem, value))
                    SelectedItemChanged?.Invoke(this, new PickerEventArgs(value));
            }
        }

        public bool IsValid
        {
            get
            {
                var valido = SelectedItem != null && Items.Contains(SelectedItem.ToString());
                if (!valido)
                    AlertText = "Selecione uma opção.";
                AlertIsVisible = !valido;
                return valido;
            }
        }

        // Fills the items with the descriptions of the enum's values.
        public void EnumSource<T>() where T : struct, Enum
        {
            SelectedItem = null;
            Items.Clear();
            foreach (var valor in Enum.GetValues(typeof(T)).Cast<Enum>())
                Items.Add(valor.ToDescription());
        }

        // The enum value whose description is chosen (default when none).
        public T GetEnumValue<T>() where T : struct, Enum
        {
            return Enum.GetValues(typeof(T)).Cast<T>().FirstOrDefault(v => ((Enum)(object)v).ToDescription() == SelectedItem?.ToString());
        }

        protected override string Show()
        {
            var linha = Title + ": " + (SelectedItem?.ToString() ?? "(escolha)") + "  (opções: " + string.Join(" | ", Items) + ")";
            if (AlertIsVisible && !string.IsNullOrEmpty(AlertText))
                linha += "  ! " + AlertText;
            return linha;
        }

        protected override bool Acts => true;

        protected override void Pick(string item)
        {
            if (!IsEnabled)
                throw new InvalidOperationException("Este campo está desativado.");
            if (!Items.Contains(item))
                throw new InvalidOperationException($"Não há a opção \"{item}\". Opções: " + string.Join(" | ", Items) + ".");
            SelectedItem = item;
        }
    }
}
