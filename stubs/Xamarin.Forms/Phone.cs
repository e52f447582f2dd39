// Stand-in for the phone that Xamarin.Forms runs on: one main thread, a text screen, touch, alerts, browser and camera.
// Tests work it through the public methods (an element is found by its x:Name, its text or its number on the screen);
// Run reads the same commands from standard input (see README.md).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    /// <summary>
    /// Runs a Xamarin.Forms app without a device, for tests and for a console. A background thread
    /// serves as the main thread. Each action is posted to it, and the caller waits until the queue
    /// is empty and every started operation has ended, or until an alert waits. The screen is read
    /// by walking the visible logical tree of the current page, numbering the elements that act and
    /// joining labels that share a grid row. Start must run first, since every action posts to the
    /// thread it creates; an exception on that thread makes the waiting action throw.
    /// </summary>
    public static class Phone
    {
        static MainThread thread;
        static (string Texto, string Accept, string Cancel, TaskCompletionSource<bool> Resposta)? alerta;
        static int erros;

        // Everything shown besides the screen (alerts, opened pages), in order.
        public static List<string> History { get; } = new List<string>();
        public static List<string> Alerts { get; } = new List<string>();
        public static List<string> Uris { get; } = new List<string>();
        public static List<Exception> Errors { get; } = new List<Exception>();

        // The picture the camera gives next (a file path; null: no picture, the camera is not available).
        public static string Photo { get; set; }

        // The text of the two-button alert waiting for an answer.
        public static string WaitingAlert => alerta?.Texto;

        public static Page Page => (Application.Current?.MainPage as NavigationPage)?.CurrentPage ?? Application.Current?.MainPage;

        public static void Start(Func<Application> createApp)
        {
            thread?.Stop();
            History.Clear();
            Alerts.Clear();
            Uris.Clear();
            Errors.Clear();
            erros = 0;
            alerta = null;
            Photo = null;
            thread = new MainThread();
            Invoke(() => createApp());
        }

        public static void Run(Func<Application> createApp)
        {
            Console.OutputEncoding = Encoding.UTF8;
            Start(createApp);
            var lidos = 0;
            while (true)
            {
                foreach (var linha in History.Skip(lidos))
                    Console.WriteLine(linha);
                lidos = History.Count;
                Console.WriteLine(Screen());
                Console.Write("> ");
                var comando = Console.ReadLine();
                if (comando == null || comando.Trim() == "quit")
                    break;
                try
                {
                    Do(comando.Trim());
                }
                catch (Exception e)
                {
                    History.Add("! " + e.Message);
                }
            }
            thread.Stop();
        }

        // One command of the console: tap N, type N TEXT, pick N ITEM, set N VALUE, tab N, back, refresh N, camera PATH, show,
        // or the text of a button of the alert that waits.
        public static void Do(string command)
        {
            var partes = command.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            var resto = partes.Length > 2 ? partes[2] : null;
            if (alerta != null && (command == alerta.Value.Accept || command == alerta.Value.Cancel))
            {
                Answer(command);
                return;
            }
            switch (partes.FirstOrDefault())
            {
                case null:
                case "show":
                    return;
                case "back":
                    Back();
                    return;
                case "camera":
                    Camera(command.Substring(6).Trim());
                    return;
            }
            if (alerta != null)
                throw new InvalidOperationException("Responda o alerta primeiro: " + alerta.Value.Accept + " ou " + alerta.Value.Cancel + ".");
            if (partes.Length < 2)
                throw new InvalidOperationException("Comando incompleto: " + command);
            switch (partes[0])
            {
                case "tap":
                    Tap(partes[1]);
                    break;
                case "type":
                    Type(partes[1], resto ?? "");
                    break;
                case "pick":
                    Pick(partes[1], resto ?? throw new InvalidOperationException("Diga o item."));
                    break;
                case "set":
                    Set(partes[1], double.Parse(resto ?? throw new InvalidOperationException("Diga o valor."), CultureInfo.InvariantCulture));
                    break;
                case "tab":
                    Tab(partes[1]);
                    break;
                case "refresh":
                    Refresh(partes[1]);
                    break;
                default:
                    throw new InvalidOperationException("Comando desconhecido: " + partes[0]);
            }
        }

        public static void Tap(string key) => Act(key, v => v.Tap());

        public static void Type(string key, string text) => Act(key, v =>
        {
            v.Focus();
            v.Type(text);
        });

        public static void Pick(string key, string item) => Act(key, v => v.Pick(item));

        public static void Set(string key, double value) => Act(key, v => v.Set(value));

        public static void Refresh(string key) => Act(key, v => v.Refresh());

        public static void Back() => Invoke(() => Application.Current.MainPage.SendBackButtonPressed());

        public static void Tab(string key) => Invoke(() =>
        {
            var tabs = Page as TabbedPage ?? throw new InvalidOperationException("Esta tela não tem abas.");
            tabs.CurrentPage = int.TryParse(key, out var n) && n >= 1 && n <= tabs.Children.Count
                ? tabs.Children[n - 1]
                : tabs.Children.FirstOrDefault(p => p.Title == key) ?? throw new InvalidOperationException("Não há a aba " + key + ".");
        });

        public static void Answer(string button)
        {
            var a = alerta ?? throw new InvalidOperationException("Não há alerta esperando resposta.");
            if (button != a.Accept && button != a.Cancel)
                throw new InvalidOperationException("O alerta só tem " + a.Accept + " e " + a.Cancel + ".");
            alerta = null;
            History.Add("  -> " + button);
            Invoke(() => a.Resposta.SetResult(button == a.Accept));
        }

        public static void Camera(string path)
        {
            if (!System.IO.File.Exists(path))
                throw new InvalidOperationException("Arquivo não encontrado: " + path);
            Photo = System.IO.Path.GetFullPath(path);
        }

        // Waits until the condition holds on the main thread (e.g. a countdown), at most the given seconds.
        public static bool WaitUntil(Func<bool> condition, int seconds = 10)
        {
            var fim = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < fim)
            {
                var ok = false;
                Invoke(() => ok = condition());
                if (ok)
                    return true;
                Thread.Sleep(50);
            }
            return false;
        }

        // The element of the current screen with this number, x:Name or text.
        public static VisualElement Find(string key)
        {
            var linhas = Linhas();
            if (int.TryParse(key, out var n))
                return linhas.Where(l => l.Numero > 0).FirstOrDefault(l => l.Numero == n).Elemento
                    ?? throw new InvalidOperationException("Não há o número " + n + " na tela.");
            return linhas.Select(l => l.Elemento).FirstOrDefault(v => v.StyleId == key || Texto(v) == key)
                ?? Todos(Page).FirstOrDefault(v => v.StyleId == key || Texto(v) == key)
                ?? throw new InvalidOperationException("Não há \"" + key + "\" na tela.");
        }

        public static string Screen()
        {
            var texto = new StringBuilder();
            var page = Page;
            texto.AppendLine("=== " + page?.Title + " ===");
            if (page is TabbedPage tabs)
                texto.AppendLine("Abas: " + string.Join(" | ", tabs.Children.Select((p, i) => (p == tabs.CurrentPage ? "*" : "") + (i + 1) + " " + p.Title)));
            if (page is CarouselPage carousel)
                texto.AppendLine($"(página {carousel.Children.IndexOf(carousel.CurrentPage) + 1} de {carousel.Children.Count})");
            foreach (var linha in Linhas())
                texto.AppendLine((linha.Numero > 0 ? $"[{linha.Numero}] " : "    ") + linha.Texto.Replace("\n", "\n    ")
                    + (linha.Numero > 0 && !linha.Elemento.IsEnabled ? "  (desativado)" : ""));
            if (alerta != null)
                texto.AppendLine($"ALERTA: {alerta.Value.Texto}  [{alerta.Value.Accept}] [{alerta.Value.Cancel}]");
            return texto.ToString().TrimEnd();
        }

        static List<(VisualElement Elemento, string Texto, int Numero)> Linhas()
        {
            var linhas = new List<(VisualElement Elemento, string Texto, int Numero)>();
            var numero = 0;
            void Walk(Element e)
            {
                if (e is VisualElement v && !v.IsVisible)
                    return;
                if (e.Parent is TabbedPage tabs && tabs.CurrentPage != e || e.Parent is CarouselPage carousel && carousel.CurrentPage != e)
                    return;
                if (e is VisualElement visual && visual.Show() is string texto)
                    linhas.Add((visual, texto, visual.Acts ? ++numero : 0));
                foreach (var child in e.LogicalChildren)
                {
                    // Labels side by side in a grid row read as one line.
                    var antes = linhas.Count;
                    Walk(child);
                    if (e is Grid && linhas.Count == antes + 1 && antes > 0 && child is Label && linhas[antes - 1].Elemento is Label anterior
                        && anterior.Parent == e && Grid.Row(anterior) == Grid.Row((Label)child))
                    {
                        linhas[antes - 1] = (anterior, linhas[antes - 1].Texto + " " + linhas[antes].Texto, 0);
                        linhas.RemoveAt(antes);
                    }
                }
            }
            var page = Page;
            if (page != null)
                Walk(page);
            return linhas;
        }

        static IEnumerable<VisualElement> Todos(Element e) =>
            (e as VisualElement)?.IsVisible == false ? Enumerable.Empty<VisualElement>()
            : new[] { e as VisualElement }.Where(v => v != null).Concat(e.LogicalChildren.SelectMany(Todos));

        static string Texto(VisualElement v) => v.GetType().GetProperty("Text")?.GetValue(v) as string;

        static void Act(string key, Action<VisualElement> act) => Invoke(() =>
        {
            if (alerta != null)
                throw new InvalidOperationException("Responda o alerta primeiro: " + alerta.Value.Texto);
            var v = Find(key);
            if (!v.IsEnabled)
                throw new InvalidOperationException("Está desativado.");
            act(v);
        });

        static void Invoke(Action action)
        {
            Exception erro = null;
            thread.Post(_ =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    erro = e;
                }
            }, null);
            WaitIdle();
            if (erro != null)
                throw erro;
            if (Errors.Count > erros)
            {
                erros = Errors.Count;
                throw new InvalidOperationException("O app falhou: " + Errors.Last().Message, Errors.Last());
            }
        }

        static void WaitIdle()
        {
            var fim = DateTime.UtcNow.AddSeconds(30);
            while (!thread.Idle && DateTime.UtcNow < fim)
                Thread.Sleep(5);
        }

        internal static void Post(Action action) => thread.Post(_ => action(), null);

        /// <summary>
        /// A one-button alert completes at once with false and nothing waits for it, whereas in
        /// Xamarin.Forms a one-button DisplayAlert completes only when the user dismisses it.
        /// </summary>
        internal static Task<bool> Alert(string title, string message, string accept, string cancel)
        {
            var texto = string.IsNullOrEmpty(title) ? message : title + ": " + message;
            Alerts.Add(texto);
            if (accept == null)
            {
                History.Add($"ALERTA: {texto}  [{cancel}]");
                return Task.FromResult(false);
            }
            alerta = (texto, accept, cancel, new TaskCompletionSource<bool>());
            return alerta.Value.Resposta.Task;
        }

        // The phone's browser: it shows the address it opens (open it on this machine to see the page).
        internal static void Open(Uri uri)
        {
            Uris.Add(uri.ToString());
            History.Add("NAVEGADOR: " + uri);
        }

        internal static bool AlertWaits => alerta != null;

        /// <summary>
        /// An exception on this main thread is only recorded and the loop goes on, whereas in a
        /// real Xamarin.Forms app an unhandled exception there ends the app.
        /// </summary>
        internal static void Failed(Exception e)
        {
            Errors.Add(e);
            History.Add("! O app falhou: " + e);
        }

        sealed class MainThread : SynchronizationContext
        {
            readonly BlockingCollection<(SendOrPostCallback, object)> fila = new BlockingCollection<(SendOrPostCallback, object)>();
            int pendentes;
            int operacoes;

            public MainThread()
            {
                new Thread(Loop) { IsBackground = true, Name = "main" }.Start();
            }

            public bool Idle => Volatile.Read(ref pendentes) == 0 && (Volatile.Read(ref operacoes) == 0 || AlertWaits);

            void Loop()
            {
                SetSynchronizationContext(this);
                foreach (var (d, state) in fila.GetConsumingEnumerable())
                {
                    try
                    {
                        d(state);
                    }
                    catch (Exception e)
                    {
                        Failed(e);
                    }
                    Interlocked.Decrement(ref pendentes);
                }
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                Interlocked.Increment(ref pendentes);
                if (!fila.IsAddingCompleted)
                    try
                    {
                        fila.Add((d, state));
                        return;
                    }
                    catch (InvalidOperationException)
                    {
                    }
                Interlocked.Decrement(ref pendentes);
            }

            public override void OperationStarted() => Interlocked.Increment(ref operacoes);

            public override void OperationCompleted() => Interlocked.Decrement(ref operacoes);

            public void Stop() => fila.CompleteAdding();
        }
    }
}
