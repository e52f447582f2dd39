// Stand-in for Xamarin.Forms: the layouts and views that the project's XAML names, with what the phone shows of them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class Label : View
    {
        string text;
        Color textColor;

        public string Text { get => text; set => SetProperty(ref text, value); }
        public Color TextColor { get => textColor; set => SetProperty(ref textColor, value); }
        public double FontSize { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public TextAlignment HorizontalTextAlignment { get; set; }

        protected internal override string Show() => string.IsNullOrEmpty(Text) ? null : Text;
    }

    public class BoxView : View
    {
        protected internal override string Show() => "----------------";
    }

    public class Frame : ContentView
    {
        public Color BorderColor { get; set; }
        public float CornerRadius { get; set; }
    }

    public class ScrollView : ContentView
    {
        /// <summary>
        /// The returned task is already complete, and nothing scrolls. In Xamarin.Forms the task
        /// finishes only after the view has scrolled.
        /// </summary>
        public Task ScrollToAsync(double x, double y, bool animated) => Task.CompletedTask;
    }

    public class StackLayout : Layout<View>
    {
        public double Spacing { get; set; }
        public StackOrientation Orientation { get; set; }
    }

    public class Grid : Layout<View>
    {
        public double RowSpacing { get; set; }
        public double ColumnSpacing { get; set; }
        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();

        public static void SetRow(BindableObject bindable, int value) => bindable.Attached["Grid.Row"] = value;
        public static void SetColumn(BindableObject bindable, int value) => bindable.Attached["Grid.Column"] = value;
        public static void SetColumnSpan(BindableObject bindable, int value) => bindable.Attached["Grid.ColumnSpan"] = value;

        static int Get(Element element, string name) => element.Attached.TryGetValue(name, out var value) ? (int)value : 0;

        internal static int Row(Element element) => Get(element, "Grid.Row");

        // The phone reads a grid row by row.
        protected internal override IEnumerable<Element> LogicalChildren =>
            Children.OrderBy(Row).ThenBy(c => Get(c, "Grid.Column")).ToList();
    }

    public class RowDefinition
    {
        public GridLength Height { get; set; }
    }

    public class ColumnDefinition
    {
        public GridLength Width { get; set; }
    }

    public class Slider : View
    {
        double value;

        public event EventHandler<ValueChangedEventArgs> ValueChanged;

        public double Minimum { get; set; }
        public double Maximum { get; set; } = 1;
        public Color MaximumTrackColor { get; set; }
        public Color MinimumTrackColor { get; set; }
        public Color ThumbColor { get; set; }

        public double Value
        {
            get => value;
            set
            {
                var old = this.value;
                if (SetProperty(ref this.value, Math.Min(Maximum, Math.Max(Minimum, value))))
                    ValueChanged?.Invoke(this, new ValueChangedEventArgs(old, this.value));
            }
        }

        protected internal override string Show() => $"<{Minimum} --- {Value} --- {Maximum}>";
        protected internal override bool Acts => true;
        protected internal override void Set(double value) => Value = value;
    }

    // The stand-in's stepper is a slider that also has an increment.
    public class Stepper : Slider
    {
        /// <summary>
        /// Maximum keeps the slider's default of 1 here, so a stepper with no Maximum set stops at
        /// 1. A Xamarin.Forms Stepper defaults to 100 and is not a Slider.
        /// </summary>
        public double Increment { get; set; } = 1;

        protected internal override string Show() => $"[ - ] {Value} [ + ]  (de {Increment} em {Increment}, até {Maximum})";
    }

    public class WebView : View
    {
        public WebViewSource Source { get; set; }

        protected internal override string Show() =>
            Source is HtmlWebViewSource html ? System.Net.WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Replace(html.Html ?? "", "<[^>]+>", "")).Trim() : null;
    }

    public interface IGestureRecognizer
    {
    }

    public class TapGestureRecognizer : IGestureRecognizer
    {
        public event EventHandler Tapped;

        internal void SendTapped(View view) => Tapped?.Invoke(view, EventArgs.Empty);
    }

    public class DataTemplate
    {
        readonly Func<object> criar;

        public DataTemplate(Func<object> loadTemplate)
        {
            criar = loadTemplate;
        }

        public object CreateContent() => criar();
    }
}
