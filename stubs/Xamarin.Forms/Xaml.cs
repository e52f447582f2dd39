// Stand-in for Xamarin.Forms.Xaml: builds a page's element tree at run time from its embedded .xaml
// (the generated InitializeComponent calls LoadFromXaml), and the attributes and platform settings the XAML uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    public enum XamlCompilationOptions
    {
        Skip = 1,
        Compile = 2
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly | AttributeTargets.Module)]
    public class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions)
        {
            XamlCompilationOptions = xamlCompilationOptions;
        }

        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    public static class Extensions
    {
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var assembly = callingType.Assembly;
            foreach (var nome in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml")))
            {
                using var leitor = new StreamReader(assembly.GetManifestResourceStream(nome));
                var xaml = XDocument.Parse(leitor.ReadToEnd());
                if ((string)xaml.Root.Attribute(XamlLoader.X + "Class") == callingType.FullName)
                {
                    new XamlLoader(view, assembly).Load(xaml.Root);
                    return view;
                }
            }
            throw new InvalidOperationException("Não há XAML para " + callingType.FullName);
        }
    }

    class XamlLoader
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
        static readonly XNamespace Forms = "http://xamarin.com/schemas/2014/forms";

        readonly object root;
        readonly Assembly assembly;
        readonly Dictionary<string, object> nomes = new Dictionary<string, object>();

        public XamlLoader(object root, Assembly assembly)
        {
            this.root = root;
            this.assembly = assembly;
        }

        public void Load(XElement e)
        {
            if (root is Element element)
                element.NameScope = nomes;
            Fill(root, e);
        }

        object Create(XElement e)
        {
            var type = TypeOf(e.Name.Namespace, e.Name.LocalName, e);
            if (type == typeof(DataTemplate))
            {
                var conteudo = e.Elements().Single();
                return new DataTemplate(() => new XamlLoader(root, assembly).Create(conteudo));
            }
            if (!e.HasElements && !string.IsNullOrWhiteSpace(e.Value))
                return Conversor.Convert(e.Value.Trim(), type);
            var obj = Activator.CreateInstance(type);
            Fill(obj, e);
            return obj;
        }

        void Fill(object obj, XElement e)
        {
            foreach (var a in e.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                if (a.Name == X + "Name")
                {
                    nomes[a.Value] = obj;
                    if (obj is Element element)
                        element.StyleId = a.Value;
                }
                else if (a.Name.Namespace != X)
                    SetAttribute(obj, a, e);
            }
            foreach (var c in e.Elements())
            {
                if (obj is ResourceDictionary dicionario)
                    dicionario[(string)c.Attribute(X + "Key")] = Create(c);
                else if (c.Name.LocalName.Contains('.'))
                    foreach (var item in c.Elements())
                        Add(obj, Property(obj.GetType(), c.Name.LocalName.Split('.')[1]), Create(item));
                else
                {
                    var conteudo = obj.GetType().GetCustomAttribute<ContentPropertyAttribute>(true)
                        ?? throw new InvalidOperationException(obj.GetType().Name + " não tem conteúdo: " + c.Name.LocalName);
                    Add(obj, Property(obj.GetType(), conteudo.Name), Create(c));
                }
            }
        }

        static void Add(object obj, PropertyInfo property, object value)
        {
            if (property.GetValue(obj) is IList lista && !property.PropertyType.IsInstanceOfType(value))
                lista.Add(value);
            else
                property.SetValue(obj, value);
        }

        void SetAttribute(object obj, XAttribute a, XElement e)
        {
            var nome = a.Name.LocalName;
            var valor = a.Value;
            if (nome.Contains('.'))
            {
                var partes = nome.Split('.');
                var tipo = TypeOf(a.Name.Namespace == XNamespace.None ? e.GetDefaultNamespace() : a.Name.Namespace, partes[0], e);
                var set = tipo.GetMethod("Set" + partes[1], BindingFlags.Public | BindingFlags.Static)
                    ?? throw new InvalidOperationException("Propriedade anexada desconhecida: " + nome);
                set.Invoke(null, new[] { obj, Conversor.Convert(valor, set.GetParameters()[1].ParameterType) });
                return;
            }
            var evento = obj.GetType().GetEvent(nome);
            if (evento != null)
            {
                var metodo = root.GetType().GetMethod(valor, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    ?? throw new InvalidOperationException("Não há o método " + valor + " em " + root.GetType().Name);
                evento.AddEventHandler(obj, Delegate.CreateDelegate(evento.EventHandlerType, root, metodo));
                return;
            }
            var propriedade = Property(obj.GetType(), nome);
            if (valor.StartsWith("{"))
            {
                var partes = valor.Trim('{', '}').Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                var argumento = partes.Length > 1 ? partes[1].Trim() : ".";
                // Only StaticResource, x:Reference and Binding are understood, and any other
                // markup extension throws. Xamarin.Forms XAML also accepts others, such as
                // DynamicResource and x:Static. Everything after the word Binding is kept whole as
                // the path, so options such as Mode are not split off.
                switch (partes[0])
                {
                    case "StaticResource":
                        // The key is looked up only in the application's resources. Xamarin.Forms
                        // first searches the element's own resources and those of its parents.
                        propriedade.SetValue(obj, Conversor.Convert(Application.Current.Resources[argumento], propriedade.PropertyType, nome));
                        return;
                    case "x:Reference":
                        propriedade.SetValue(obj, nomes[argumento]);
                        return;
                    case "Binding":
                        var bindable = (BindableObject)obj;
                        bindable.Bindings.Add((propriedade, argumento));
                        bindable.ApplyBindings();
                        return;
                }
                throw new InvalidOperationException("Extensão desconhecida: " + valor);
            }
            propriedade.SetValue(obj, Conversor.Convert(valor, propriedade.PropertyType, nome));
        }

        static PropertyInfo Property(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null)
                    return p;
            }
            throw new InvalidOperationException(type.Name + " não tem a propriedade " + name);
        }

        Type TypeOf(XNamespace ns, string name, XElement e)
        {
            if (ns == Forms)
                return typeof(Element).Assembly.GetType("Xamarin.Forms." + name) ?? throw new InvalidOperationException("Elemento desconhecido: " + name);
            var partes = ns.NamespaceName.Split(';');
            var clr = partes[0].Replace("clr-namespace:", "");
            var assemblyName = partes.Select(p => p.Trim()).FirstOrDefault(p => p.StartsWith("assembly="))?.Substring(9);
            var onde = assemblyName == null ? assembly : Assembly.Load(assemblyName);
            return onde.GetType(clr + "." + name) ?? throw new InvalidOperationException("Elemento desconhecido: " + clr + "." + name);
        }
    }

    static class Conversor
    {
        /// <summary>
        /// Named font sizes map to fixed numbers here. Xamarin.Forms asks the platform for them, so
        /// the real sizes vary by device.
        /// </summary>
        static readonly Dictionary<string, double> tamanhos = new Dictionary<string, double>
        {
            ["Micro"] = 10, ["Small"] = 14, ["Default"] = 14, ["Medium"] = 17, ["Large"] = 22
        };

        public static object Convert(object value, Type type, string property = null)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || type.IsInstanceOfType(value))
                return value ?? (type.IsValueType ? Activator.CreateInstance(type) : null);
            var texto = System.Convert.ToString(value, CultureInfo.InvariantCulture);
            if (type == typeof(string) || type == typeof(object))
                return texto;
            if (type == typeof(double) && property == "FontSize" && tamanhos.TryGetValue(texto, out var tamanho))
                return tamanho;
            if (type.IsEnum)
                return Enum.Parse(type, texto);
            if (type == typeof(Color))
                return Color.Parse(texto);
            if (type == typeof(Thickness))
                return Thickness.Parse(texto);
            if (type == typeof(GridLength))
                return GridLength.Parse(texto);
            if (type == typeof(ImageSource))
                return ImageSource.FromFile(texto);
            if (type == typeof(LayoutOptions))
                return typeof(LayoutOptions).GetField(texto)?.GetValue(null) ?? throw new FormatException("Opção de layout inválida: " + texto);
            if (type == typeof(bool))
                return bool.Parse(texto);
            return System.Convert.ChangeType(texto, type, CultureInfo.InvariantCulture);
        }
    }
}

namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    public enum ToolbarPlacement
    {
        Default,
        Top,
        Bottom
    }

    public static class TabbedPage
    {
        public static void SetToolbarPlacement(BindableObject element, ToolbarPlacement value) => element.Attached["TabbedPage.ToolbarPlacement"] = value;
    }
}
