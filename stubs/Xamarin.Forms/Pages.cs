// Stand-in for Xamarin.Forms: pages, navigation, the application and Device, as the project's pages use them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        Task PushAsync(Page page);
        Task<Page> PopAsync();
        void RemovePage(Page page);
    }

    public class Page : VisualElement
    {
        string title;

        public string Title { get => title; set => SetProperty(ref title, value); }
        public ImageSource IconImageSource { get; set; }
        internal bool IsShown { get; private set; }

        /// <summary>
        /// Outside a NavigationPage this gives null. In Xamarin.Forms every page has a Navigation
        /// object.
        /// </summary>
        public INavigation Navigation
        {
            get
            {
                for (Element e = this; e != null; e = e.Parent)
                    if (e is NavigationPage navigationPage)
                        return navigationPage.Navegacao;
                return null;
            }
        }

        /// <summary>
        /// The one-button alert completes at once, without waiting for a tap. In Xamarin.Forms, its
        /// task completes only when the user dismisses it.
        /// </summary>
        public Task DisplayAlert(string title, string message, string cancel) => Phone.Alert(title, message, null, cancel);

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel) => Phone.Alert(title, message, accept, cancel);

        protected virtual void OnAppearing()
        {
        }

        protected virtual void OnDisappearing()
        {
        }

        protected virtual bool OnBackButtonPressed() => false;

        public bool SendBackButtonPressed() => OnBackButtonPressed();

        internal virtual void SendAppearing()
        {
            IsShown = true;
            OnAppearing();
        }

        internal virtual void SendDisappearing()
        {
            IsShown = false;
            OnDisappearing();
        }
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        View content;

        public View Content
        {
            get => content;
            set
            {
                content = value;
                if (value != null)
                    value.Parent = this;
            }
        }

        protected internal override IEnumerable<Element> LogicalChildren => content == null ? Enumerable.Empty<Element>() : new[] { content };
    }

    [ContentProperty("Children")]
    public abstract class MultiPage<T> : Page where T : Page
    {
        T currentPage;

        protected MultiPage()
        {
            Children = new ElementCollection<T>(this);
        }

        public IList<T> Children { get; }

        public T CurrentPage
        {
            get => currentPage ?? Children.FirstOrDefault();
            set
            {
                var old = CurrentPage;
                if (!SetProperty(ref currentPage, value) || !IsShown)
                    return;
                old?.SendDisappearing();
                value?.SendAppearing();
            }
        }

        protected internal override IEnumerable<Element> LogicalChildren => Children.Cast<Element>();

        internal override void SendAppearing()
        {
            base.SendAppearing();
            CurrentPage?.SendAppearing();
        }

        internal override void SendDisappearing()
        {
            CurrentPage?.SendDisappearing();
            base.SendDisappearing();
        }
    }

    public class TabbedPage : MultiPage<Page>
    {
        public Color BarBackgroundColor { get; set; }
        public Color BarTextColor { get; set; }
        public Color SelectedTabColor { get; set; }
        public Color UnselectedTabColor { get; set; }
    }

    public class CarouselPage : MultiPage<ContentPage>
    {
    }

    public class NavigationPage : Page
    {
        readonly List<Page> pilha = new List<Page>();

        public NavigationPage(Page root)
        {
            Navegacao = new Navegador(this);
            root.Parent = this;
            pilha.Add(root);
        }

        internal INavigation Navegacao { get; }

        public Page CurrentPage => pilha.Last();

        public static void SetHasNavigationBar(BindableObject page, bool value) => page.Attached["NavigationPage.HasNavigationBar"] = value;

        public static void SetHasBackButton(BindableObject page, bool value) => page.Attached["NavigationPage.HasBackButton"] = value;

        protected internal override IEnumerable<Element> LogicalChildren => pilha.ToList();

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage.SendBackButtonPressed())
                return true;
            if (pilha.Count < 2)
                return false;
            Navegacao.PopAsync();
            return true;
        }

        internal override void SendAppearing()
        {
            base.SendAppearing();
            CurrentPage.SendAppearing();
        }

        internal override void SendDisappearing()
        {
            CurrentPage.SendDisappearing();
            base.SendDisappearing();
        }

        class Navegador : INavigation
        {
            readonly NavigationPage dono;

            public Navegador(NavigationPage dono)
            {
                this.dono = dono;
            }

            public IReadOnlyList<Page> NavigationStack => dono.pilha.ToList();

            public Task PushAsync(Page page)
            {
                var anterior = dono.CurrentPage;
                page.Parent = dono;
                dono.pilha.Add(page);
                if (dono.IsShown)
                {
                    anterior.SendDisappearing();
                    page.SendAppearing();
                }
                return Task.CompletedTask;
            }

            public Task<Page> PopAsync()
            {
                if (dono.pilha.Count < 2)
                    return Task.FromResult<Page>(null);
                var page = dono.CurrentPage;
                Tirar(page);
                return Task.FromResult(page);
            }

            /// <summary>
            /// A page that is not on the stack, or the root page when it is the only one, is
            /// silently ignored here. Xamarin.Forms throws in both cases.
            /// </summary>
            public void RemovePage(Page page)
            {
                if (dono.pilha.Count > 1 && dono.pilha.Contains(page))
                    Tirar(page);
            }

            void Tirar(Page page)
            {
                var topo = page == dono.CurrentPage;
                dono.pilha.Remove(page);
                page.Parent = null;
                if (topo && dono.IsShown)
                {
                    page.SendDisappearing();
                    dono.CurrentPage.SendAppearing();
                }
            }
        }
    }

    public class ResourceDictionary : Dictionary<string, object>
    {
    }

    public class Application : Element
    {
        Page mainPage;

        public Application()
        {
            Current = this;
        }

        public static Application Current { get; set; }

        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();

        public Page MainPage
        {
            get => mainPage;
            set
            {
                mainPage?.SendDisappearing();
                mainPage = value;
                value.Parent = this;
                value.SendAppearing();
            }
        }
    }

    public static class Device
    {
        static readonly HashSet<Timer> timers = new HashSet<Timer>();

        public static void BeginInvokeOnMainThread(Action action) => Phone.Post(action);

        /// <summary>
        /// The address is only recorded on the phone's history here, while Xamarin.Forms hands it
        /// to the platform to open.
        /// </summary>
        public static void OpenUri(Uri uri) => Phone.Open(uri);

        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Phone.Post(() =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                {
                    lock (timers)
                        timers.Remove(timer);
                    timer.Dispose();
                }
            }), null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            lock (timers)
                timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }
    }
}
