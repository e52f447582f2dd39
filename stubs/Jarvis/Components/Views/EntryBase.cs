// Stands in for Jarvis.Components.Xamarin.Forms: what its entries (FormEntry, MaterialEntry, StyleEntry) share:
// the text, re-formatted by Masked or KeyboardType whenever it is set, the checks of IsValid and the alert.
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Jarvis.Utils;
using Xamarin.Forms;

namespace Jarvis.Components.Xamarin.Forms.Views
{
    public abstract class EntryBase : View
    {
        string text;
        string masked;
        KeyboardType keyboardType;
        string compare;
        string alertText;
        bool alertIsVisible;

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public string Text
        {
            get => text;
            set
            {
                var antigo = text;
                var novo = Formatar(value);
                AlertIsVisible = false;
                if (SetProperty(ref text, novo))
                    TextChanged?.Invoke(this, new TextChangedEventArgs(antigo, novo));
            }
        }

        public string Placeholder { get; set; }
        public Color PlaceholderColor { get; set; }
        public Color TextColor { get; set; }
        public Color DefaultBorderColor { get; set; }
        public Color FocusedBorderColor { get; set; }
        public bool IsPassword { get; set; }
        public bool IsRequired { get; set; }
        public int MinLength { get; set; }
        public string CompareAlertText { get; set; }

        public string Masked
        {
            get => masked;
            set
            {
                masked = value;
                Reformatar();
            }
        }

        public KeyboardType KeyboardType
        {
            get => keyboardType;
            set
            {
                keyboardType = value;
                Reformatar();
            }
        }

        public string Compare { get => compare; set => SetProperty(ref compare, value); }
        public string AlertText { get => alertText; set => SetProperty(ref alertText, value); }
        public bool AlertIsVisible { get => alertIsVisible; set => SetProperty(ref alertIsVisible, value); }

        // Checks the text; when it fails, shows why on the field.
        public bool IsValid
        {
            get
            {
                var erro = Verificar();
                if (erro != null)
                    AlertText = erro;
                AlertIsVisible = erro != null;
                return erro == null;
            }
        }

        // The name of the field as the screen shows it.
        protected virtual string Rotulo => Placeholder;

        protected override string Show()
        {
            var valor = string.IsNullOrEmpty(Text) ? "___" : IsPassword ? new string('*', Text.Length) : Text;
            var linha = Rotulo + ": " + valor;
            if (AlertIsVisible && !string.IsNullOrEmpty(AlertText))
                linha += "  ! " + AlertText;
            return linha;
        }

        protected override bool Acts => true;

        protected override void Tap()
        {
            Ativo();
            Focus();
        }

        protected override void Type(string text)
        {
            Ativo();
            Text = text;
        }

        protected void Ativo()
        {
            if (!IsEnabled)
                throw new InvalidOperationException("Este campo está desativado.");
        }

        string Verificar()
        {
            if (string.IsNullOrWhiteSpace(Text))
                return IsRequired ? "Campo obrigatório." : null;
            var formato = VerificarFormato();
            if (formato != null)
                return formato;
            if (MinLength > 0 && Text.Length < MinLength)
                return $"Mínimo de {MinLength} caracteres.";
            if (Compare != null && Compare != Text)
                return string.IsNullOrEmpty(CompareAlertText) ? "Os campos não conferem." : CompareAlertText;
            return null;
        }

        string VerificarFormato()
        {
            const string incompleto = "Preencha o campo corretamente.";
            var mascara = Mascara();
            if (!string.IsNullOrEmpty(Masked))
                return Text.Length == Masked.Length ? null : incompleto;
            switch (KeyboardType)
            {
                case KeyboardType.Cpf:
                    return Documento.CpfValido(Text) ? null : "CPF inválido.";
                case KeyboardType.Cnpj:
                    return Documento.CnpjValido(Text) ? null : "CNPJ inválido.";
                case KeyboardType.Date:
                    return Text.ToDate() != null ? null : "Data inválida.";
                case KeyboardType.Email:
                    return Regex.IsMatch(Text.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$") ? null : "E-mail inválido.";
                default:
                    return mascara == null || Text.Length == mascara.Length ? null : incompleto;
            }
        }

        // The mask that formats the text: Masked, else the one of the keyboard (null: none).
        string Mascara()
        {
            if (!string.IsNullOrEmpty(Masked))
                return Masked;
            switch (KeyboardType)
            {
                case KeyboardType.Cpf:
                    return "###.###.###-##";
                case KeyboardType.Cnpj:
                    return "##.###.###/####-##";
                case KeyboardType.Cep:
                    return "#####-###";
                case KeyboardType.Cellphone:
                    return "(##) #####-####";
                case KeyboardType.Phone:
                    return "(##) ####-####";
                case KeyboardType.Date:
                    return "##/##/####";
                default:
                    return null;
            }
        }

        void Reformatar()
        {
            if (text != null)
                Text = text;
        }

        string Formatar(string valor)
        {
            if (valor == null)
                return null;
            var mascara = Mascara();
            if (mascara != null)
                return AplicarMascara(valor, mascara);
            switch (KeyboardType)
            {
                case KeyboardType.Numeric:
                    return Documento.Digitos(valor);
                case KeyboardType.DecimalNumber:
                    var numero = new string(valor.Where(c => char.IsDigit(c) || c == ',').ToArray());
                    var virgula = numero.IndexOf(',');
                    return virgula < 0 ? numero : numero.Substring(0, virgula + 1) + numero.Substring(virgula + 1).Replace(",", string.Empty);
                case KeyboardType.Cash:
                    return string.IsNullOrWhiteSpace(valor) ? string.Empty : valor.CashToNumber().ToCash();
                default:
                    return valor;
            }
        }

        // The digits of the text fill the # of the mask; a literal goes in only before a digit; extra digits are dropped.
        static string AplicarMascara(string valor, string mascara)
        {
            var digitos = Documento.Digitos(valor);
            var resultado = new StringBuilder();
            var i = 0;
            foreach (var c in mascara)
            {
                if (i >= digitos.Length)
                    break;
                resultado.Append(c == '#' ? digitos[i++] : c);
            }
            return resultado.ToString();
        }
    }
}
