// Stand-in for Xamarin.Forms: the element tree, property change and {Binding}, as the project's pages use them.
// The members marked "phone" are how the text phone (Phone.cs) shows and works the views.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    public class BindableObject : INotifyPropertyChanged
    {
        object bindingContext;
        bool bindingContextSet;
        INotifyPropertyChanged fonte;
        internal readonly Dictionary<string, object> Attached = new Dictionary<string, object>();
        internal readonly List<(PropertyInfo Alvo, string Caminho)> Bindings = new List<(PropertyInfo, string)>();

        public event PropertyChangedEventHandler PropertyChanged;

        public object BindingContext
        {
            get => bindingContextSet ? bindingContext : (this as Element)?.Parent?.BindingContext;
            set
            {
                bindingContext = value;
                bindingContextSet = true;
                ApplyBindings();
            }
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        internal void ApplyBindings()
        {
            var source = BindingContext;
            if (fonte != null)
                fonte.PropertyChanged -= Fonte_PropertyChanged;
            fonte = Bindings.Count > 0 ? source as INotifyPropertyChanged : null;
            if (fonte != null)
                fonte.PropertyChanged += Fonte_PropertyChanged;
            foreach (var binding in Bindings)
                Apply(binding, source);
            if (this is Element element)
                foreach (var child in element.LogicalChildren.ToList())
                    if (!child.bindingContextSet)
                        child.ApplyBindings();
        }

        void Fonte_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            foreach (var binding in Bindings.Where(b => b.Caminho == e.PropertyName))
                Apply(binding, sender);
        }

        void Apply((PropertyInfo Alvo, string Caminho) binding, object source)
        {
            if (source == null)
                return;
            // A path here is one property name or ".", unlike Xamarin.Forms, where a binding path
            // can go through several properties joined by dots, or through indexers.
            var value = binding.Caminho == "." ? source : source.GetType().GetProperty(binding.Caminho)?.GetValue(source);
            // Values flow only from the source to this object, and no binding mode or converter is
            // read. In Xamarin.Forms, properties such as Entry.Text bind two ways by default, so
            // there a change made in the view is written back to the source.
            binding.Alvo.SetValue(this, Xaml.Conversor.Convert(value, binding.Alvo.PropertyType, binding.Alvo.Name));
        }
    }

    public class Element : BindableObject
    {
        Element parent;
        internal Dictionary<string, object> NameScope;

        public string StyleId { get; set; }

        public Element Parent
        {
            get => parent;
            internal set
            {
                parent = value;
                ApplyBindings();
            }
        }

        // phone: the elements inside this one, in the order they are shown.
        protected internal virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
        {
            for (var e = element; e != null; e = e.Parent)
                if (e.NameScope != null && e.NameScope.TryGetValue(name, out var found))
                    return (T)found;
            return default;
        }
    }

    public class VisualElement : Element
    {
        bool isVisible = true;
        bool isEnabled = true;

        public event EventHandler<FocusEventArgs> Focused;

        public bool IsVisible { get => isVisible; set => SetProperty(ref isVisible, value); }
        public bool IsEnabled { get => isEnabled; set => SetProperty(ref isEnabled, value); }
        public Color BackgroundColor { get; set; }
        public double HeightRequest { get; set; } = -1;
        public double WidthRequest { get; set; } = -1;

        /// <summary>
        /// Here Focused is always raised and true is always returned. In Xamarin.Forms, Focus
        /// returns whether the element actually got focus, and a disabled element does not get it.
        /// </summary>
        public bool Focus()
        {
            Focused?.Invoke(this, new FocusEventArgs(this, true));
            return true;
        }

        // phone: the line this element shows on the screen (null: none), whether a person can act on it, and the acts.
        protected internal virtual string Show() => null;
        protected internal virtual bool Acts => false;
        protected internal virtual void Tap() => throw new InvalidOperationException("Não há o que tocar aqui.");
        protected internal virtual void Type(string text) => throw new InvalidOperationException("Não há onde digitar aqui.");
        protected internal virtual void Pick(string item) => throw new InvalidOperationException("Não há o que escolher aqui.");
        protected internal virtual void Set(double value) => throw new InvalidOperationException("Não há valor a ajustar aqui.");
        protected internal virtual void Refresh() => throw new InvalidOperationException("Esta lista não se atualiza.");
    }

    public class View : VisualElement
    {
        public View()
        {
            GestureRecognizers = new ElementCollection<IGestureRecognizer>(null);
        }

        public Thickness Margin { get; set; }
        public LayoutOptions VerticalOptions { get; set; }
        public LayoutOptions HorizontalOptions { get; set; }
        public string Visual { get; set; }
        public IList<IGestureRecognizer> GestureRecognizers { get; }

        protected internal override bool Acts => GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        protected internal override void Tap()
        {
            if (!Acts)
                base.Tap();
            foreach (var gesture in GestureRecognizers.OfType<TapGestureRecognizer>())
                gesture.SendTapped(this);
        }
    }

    // A list whose items get the owner as their parent.
    public class ElementCollection<T> : Collection<T>
    {
        readonly Element owner;

        public ElementCollection(Element owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            if (owner != null && item is Element element)
                element.Parent = owner;
        }

        protected override void ClearItems()
        {
            while (Count > 0)
                RemoveItem(0);
        }

        protected override void RemoveItem(int index)
        {
            if (this[index] is Element element && element.Parent == owner)
                element.Parent = null;
            base.RemoveItem(index);
        }
    }

    public abstract class Layout : View
    {
        public Thickness Padding { get; set; }
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : Layout where T : View
    {
        protected Layout()
        {
            Children = new ElementCollection<T>(this);
        }

        public IList<T> Children { get; }

        protected internal override IEnumerable<Element> LogicalChildren => Children.Cast<Element>();
    }

    [ContentProperty("Content")]
    public class ContentView : Layout
    {
        View content;

        public View Content
        {
            get => content;
            set
            {
                if (content != null)
                    content.Parent = null;
                content = value;
                if (value != null)
                    value.Parent = this;
            }
        }

        protected internal override IEnumerable<Element> LogicalChildren => content == null ? Enumerable.Empty<Element>() : new[] { content };
    }
}
