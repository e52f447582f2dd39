// Stands in for Jarvis.Components.Xamarin.Forms: ScrollRepeaterView, a scrolling list that makes one view per item
// from ItemTemplate, with pull to refresh.
using System;
using System.Collections;
using Xamarin.Forms;

namespace Jarvis.Components.Xamarin.Forms.Views
{
    public class ScrollRepeaterView : StackLayout
    {
        DataTemplate itemTemplate;
        IEnumerable itemsSource;
        bool isRefreshing;

        public event EventHandler Refreshing;

        public bool IsPullToRefreshEnabled { get; set; }
        public bool IsRefreshing { get => isRefreshing; set => SetProperty(ref isRefreshing, value); }

        public DataTemplate ItemTemplate
        {
            get => itemTemplate;
            set
            {
                itemTemplate = value;
                Montar();
            }
        }

        public IEnumerable ItemsSource
        {
            get => itemsSource;
            set
            {
                itemsSource = value;
                Montar();
            }
        }

        void Montar()
        {
            while (Children.Count > 0)
                Children.RemoveAt(Children.Count - 1);
            if (ItemsSource == null || ItemTemplate == null)
                return;
            foreach (var item in ItemsSource)
            {
                var view = (View)ItemTemplate.CreateContent();
                view.BindingContext = item;
                Children.Add(view);
            }
        }

        protected override string Show()
        {
            var linha = IsRefreshing ? "~ atualizando... ~" : IsPullToRefreshEnabled ? "~ puxe para atualizar ~" : null;
            if (Children.Count == 0)
                linha = linha == null ? "(nenhum item)" : linha + "  (nenhum item)";
            return linha;
        }

        protected override bool Acts => IsPullToRefreshEnabled;

        protected override void Refresh()
        {
            if (!IsPullToRefreshEnabled)
                throw new InvalidOperationException("Esta lista não se atualiza.");
            if (!IsEnabled)
                throw new InvalidOperationException("Esta lista está desativada.");
            IsRefreshing = true;
            Refreshing?.Invoke(this, EventArgs.Empty);
        }
    }
}
