// Stand-in for Xamarin.Forms: the value types, enums and event arguments that the project's XAML and code use.
using System;
using System.Globalization;
using System.Linq;

namespace Xamarin.Forms
{
    public struct Color
    {
        readonly string hex;

        Color(string hex)
        {
            this.hex = hex;
        }

        public static Color White => new Color("#FFFFFF");
        public static Color Black => new Color("#000000");
        public static Color Red => new Color("#FF0000");
        public static Color LimeGreen => new Color("#32CD32");
        public static Color CornflowerBlue => new Color("#6495ED");
        public static Color ForestGreen => new Color("#228B22");
        public static Color LightGray => new Color("#D3D3D3");

        public static Color FromHex(string hex)
        {
            var digits = hex.TrimStart('#');
            // Only 6 or 8 hex digits are accepted, and any other length or a non-hex digit throws
            // FormatException; Xamarin.Forms also accepts the 3 and 4 digit forms.
            if (!new[] { 6, 8 }.Contains(digits.Length) || !int.TryParse(digits, NumberStyles.HexNumber, null, out _))
                throw new FormatException("Cor inválida: " + hex);
            return new Color("#" + digits.ToUpperInvariant());
        }

        // A color name of this struct or a #hex text.
        internal static Color Parse(string text)
        {
            var named = typeof(Color).GetProperty(text.Trim());
            return named != null ? (Color)named.GetValue(null) : FromHex(text.Trim());
        }

        public override string ToString() => hex;
    }

    public struct Thickness
    {
        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; }
        public double Top { get; }
        public double Right { get; }
        public double Bottom { get; }

        internal static Thickness Parse(string text)
        {
            var n = text.Split(',').Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();
            return n.Length switch
            {
                1 => new Thickness(n[0], n[0], n[0], n[0]),
                2 => new Thickness(n[0], n[1], n[0], n[1]),
                4 => new Thickness(n[0], n[1], n[2], n[3]),
                _ => throw new FormatException("Espessura inválida: " + text)
            };
        }
    }

    public struct LayoutOptions
    {
        /// <summary>
        /// In this stub every option is the same default value, so Start, Center, End, Fill and the
        /// AndExpand forms can't be told apart. In Xamarin.Forms each option carries its own
        /// alignment and expand flag.
        /// </summary>
        public static readonly LayoutOptions Start = default;
        public static readonly LayoutOptions Center = default;
        public static readonly LayoutOptions End = default;
        public static readonly LayoutOptions Fill = default;
        public static readonly LayoutOptions StartAndExpand = default;
        public static readonly LayoutOptions CenterAndExpand = default;
        public static readonly LayoutOptions EndAndExpand = default;
        public static readonly LayoutOptions FillAndExpand = default;
    }

    public struct GridLength
    {
        public GridLength(double value, bool star)
        {
            Value = value;
            IsStar = star;
        }

        public double Value { get; }
        public bool IsStar { get; }

        internal static GridLength Parse(string text) =>
            text == "Auto" ? new GridLength(-1, false)
            : text.EndsWith("*") ? new GridLength(text == "*" ? 1 : double.Parse(text.TrimEnd('*'), CultureInfo.InvariantCulture), true)
            : new GridLength(double.Parse(text, CultureInfo.InvariantCulture), false);
    }

    public enum FontAttributes
    {
        None,
        Bold,
        Italic
    }

    public enum TextAlignment
    {
        Start,
        Center,
        End
    }

    public enum StackOrientation
    {
        Vertical,
        Horizontal
    }

    public enum Aspect
    {
        AspectFit,
        AspectFill,
        Fill
    }

    public class ImageSource
    {
        public string File { get; private set; }

        public static ImageSource FromFile(string file) => new ImageSource { File = file };

        /// <summary>
        /// A string always becomes a file source here. Xamarin.Forms turns an absolute non-file URI
        /// into a URI source instead.
        /// </summary>
        public static implicit operator ImageSource(string source) => FromFile(source);

        public override string ToString() => File;
    }

    public class WebViewSource
    {
    }

    public class HtmlWebViewSource : WebViewSource
    {
        public string Html { get; set; }
    }

    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement, bool isFocused)
        {
            VisualElement = visualElement;
            IsFocused = isFocused;
        }

        public VisualElement VisualElement { get; }
        public bool IsFocused { get; }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue)
        {
            OldTextValue = oldTextValue;
            NewTextValue = newTextValue;
        }

        public string OldTextValue { get; }
        public string NewTextValue { get; }
    }

    public class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(double oldValue, double newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public double OldValue { get; }
        public double NewValue { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
