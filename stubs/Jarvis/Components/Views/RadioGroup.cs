// Stands in for Jarvis.Components.Xamarin.Forms: RadioGroup, items shown by their Display property (or ToString) to choose one from.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Jarvis.Components.Xamarin.Forms.Views
{
    public class RadioGroup : View
    {
        IEnumerable itemsSource;
        object selectedItem;
        string alertText;
        bool alertIsVisible;

        public string TitleText { get; set; }
        public string Display { get; set; }
        public bool IsRequired { get; set; }
        public string AlertText { get => alertText; set => SetProperty(ref alertText, value); }
        public bool AlertIsVisible { get => alertIsVisible; set => SetProperty(ref alertIsVisible, value); }

        public IEnumerable ItemsSource
        {
            get => itemsSource;
            set
            {
                SetProperty(ref itemsSource, value);
                SelectedItem = null;
            }
        }

        public object SelectedItem
        {
            get => selectedItem;
            set
            {
                AlertIsVisible = false;
                SetProperty(ref selectedItem, value);
                OnPropertyChanged(nameof(SelectedText));
            }
        }

        public string SelectedText => SelectedItem == null ? null : Texto(SelectedItem);

        public bool IsValid
        {
            get
            {
                var valido = !IsRequired || SelectedItem != null;
                if (!valido)
                    AlertText = "Selecione uma opção.";
                AlertIsVisible = !valido;
                return valido;
            }
        }

        IEnumerable<object> Itens => ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>();

        string Texto(object item)
        {
            if (string.IsNullOrEmpty(Display))
                return item?.ToString();
            return item?.GetType().GetProperty(Display)?.GetValue(item)?.ToString();
        }

        protected override string Show()
        {
            var opcoes = Itens.Select(i => (Equals(i, SelectedItem) ? "(x) " : "( ) ") + Texto(i)).ToList();
            var linha = TitleText + ": " + (opcoes.Count == 0 ? "(sem opções)" : string.Join("  ", opcoes));
            if (AlertIsVisible && !string.IsNullOrEmpty(AlertText))
                linha += "  ! " + AlertText;
            return linha;
        }

        protected override bool Acts => true;

        protected override void Pick(string item)
        {
            if (!IsEnabled)
                throw new InvalidOperationException("Este campo está desativado.");
            var escolhido = Itens.FirstOrDefault(i => Texto(i) == item)
                ?? throw new InvalidOperationException($"Não há a opção \"{item}\". Opções: " + string.Join(" | ", Itens.Select(Texto)) + ".");
            SelectedItem = escolhido;
        }
    }
}
