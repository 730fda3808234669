// Stand-in for Silverlight's application model, markup reader, dispatcher and page bridge: the plug-in raises the events.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;

namespace System.Windows
{
    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public class StartupEventArgs : EventArgs { }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public class Application
    {
        public Application() => Current = this;

        public static Application Current { get; private set; }
        public UIElement RootVisual { get; set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public event StartupEventHandler Startup;
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        internal void OnStartup() => Startup?.Invoke(this, new StartupEventArgs());

        internal void OnExit() => Exit?.Invoke(this, EventArgs.Empty);

        internal bool OnUnhandledException(Exception exception)
        {
            var e = new ApplicationUnhandledExceptionEventArgs { ExceptionObject = exception };
            UnhandledException?.Invoke(this, e);
            return e.Handled;
        }

        // "/Assembly;component/Path" names the resource Path embedded in Assembly.
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string[] parts = resourceLocator.OriginalString.TrimStart('/').Split(";component/");
            using Stream markup = Assembly.Load(parts[0]).GetManifestResourceStream(parts[1]);
            MarkupReader.Load(component, XElement.Load(markup));
        }
    }

    public class Deployment
    {
        public static Deployment Current { get; } = new Deployment();
        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }

    // Reads a component's markup onto it: elements, attributes, property elements (Owner.Prop), x:Name.
    internal static class MarkupReader
    {
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        internal static void Load(object o, XElement x)
        {
            foreach (var a in x.Attributes().Where(a => !a.IsNamespaceDeclaration && (a.Name.Namespace != X || a.Name.LocalName == "Name")))
                Set(o, x, a);
            foreach (var c in x.Elements())
            {
                string[] name = c.Name.LocalName.Split('.');
                object items = name.Length > 1 ? o.GetType().GetProperty(name[1]).GetValue(o) : null;
                if (items == null)
                    Build(c, o);
                else if (items is IDictionary d)
                    foreach (var i in c.Elements())
                        d.Add((string)i.Attribute(X + "Key"), Build(i, null));
                else
                    foreach (var i in c.Elements())
                        ((IList)items).Add(Build(i, null));
            }
        }

        // An element joins its parent before its attributes are read, so {StaticResource} finds the resources above it.
        static object Build(XElement x, object parent)
        {
            Type t = TypeOf(x.Name);
            if (t == typeof(DataTemplate))
                return new DataTemplate { Markup = x.ToString() };
            object o = Activator.CreateInstance(t);
            if (parent is Panel p)
                p.Children.Add((UIElement)o);
            else
                parent?.GetType().GetProperty("Content").SetValue(parent, o);
            Load(o, x);
            return o;
        }

        // Owner.Prop is an attached property, its owner in the element's namespace unless it has its own.
        static void Set(object o, XElement x, XAttribute a)
        {
            string[] name = a.Name.LocalName.Split('.');
            if (name.Length == 1)
            {
                var p = o.GetType().GetProperty(name[0]);
                p.SetValue(o, Value(a.Value, p.PropertyType, o));
                return;
            }
            var owner = TypeOf((a.Name.Namespace == XNamespace.None ? x.Name.Namespace : a.Name.Namespace) + name[0]);
            var dp = (DependencyProperty)owner.GetField(name[1] + "Property").GetValue(null);
            ((DependencyObject)o).SetValue(dp, Value(a.Value, dp.PropertyType, o));
        }

        static object Value(string v, Type t, object o)
        {
            if (v.StartsWith("{StaticResource "))
                return Resource(v.Substring(16).TrimEnd('}'), o as FrameworkElement);
            // This stub turns only the names of Colors properties into brushes, and Colors has
            // just three. Silverlight also reads "#RRGGBB" and "#AARRGGBB", which fail here.
            if (t == typeof(Brush))
                return new SolidColorBrush((Color)typeof(Colors).GetProperty(v).GetValue(null));
            // Only "*" and plain numbers are read here. Silverlight also accepts "Auto" and
            // weighted stars such as "2*", which make double.Parse throw in this stub.
            if (t == typeof(GridLength))
                return new GridLength { IsStar = v == "*", Value = v == "*" ? 1 : double.Parse(v, CultureInfo.InvariantCulture) };
            return t.IsEnum ? Enum.Parse(t, v) : Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
        }

        static object Resource(string key, FrameworkElement e)
        {
            for (; e != null; e = e.Parent as FrameworkElement)
                if (e.Resources.TryGetValue(key, out object r))
                    return r;
            return Application.Current.Resources[key];
        }

        // "clr-namespace:NS;assembly=A" names a type of another assembly, other namespaces this runtime's.
        static Type TypeOf(XName n)
        {
            if (!n.NamespaceName.StartsWith("clr-namespace:"))
                return typeof(UIElement).Assembly.GetExportedTypes().First(t => t.Name == n.LocalName);
            string[] parts = n.NamespaceName.Substring(14).Split(";assembly=");
            return Type.GetType(parts[0] + "." + n.LocalName + ", " + parts[1], true);
        }
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        internal readonly Queue<Action> Queue = new Queue<Action>();

        /// <summary>
        /// Silverlight's version returns a DispatcherOperation and runs the action later on the UI
        /// thread. This stub only queues it for Plugin.Run, which drains the queue after its
        /// current action.
        /// </summary>
        public void BeginInvoke(Action a) => Queue.Enqueue(a);
    }
}

namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        public static HtmlWindow Window { get; } = new HtmlWindow();
    }

    public class HtmlWindow
    {
        internal TextWriter Out;

        /// <summary>
        /// Silverlight's Eval runs the script in the page and returns its result. This stub only
        /// writes the script after "page: " and returns nothing.
        /// </summary>
        public void Eval(string code) => Out.WriteLine("page: " + code);
    }
}
