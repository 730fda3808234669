// Stand-in for the Silverlight browser plug-in: starts the application, feeds it mouse lines and prints its screen.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SilverlightHost
{
    public class Plugin
    {
        readonly TextWriter output;

        public Plugin(TextWriter output)
        {
            this.output = HtmlPage.Window.Out = output;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        // An error that the application leaves unhandled ends the plug-in with the runtime's report.
        public static void Main()
        {
            var plugin = new Plugin(Console.Out);
            plugin.Start();
            for (string line; (line = Console.ReadLine()) != null;)
                plugin.Input(line);
            Run(() => Application.Current.OnExit());
        }

        // The class the application's manifest names.
        public void Start()
        {
            Run(() => new DragCanvasTest.App());
            Run(() => Application.Current.OnStartup());
            Show(Application.Current.RootVisual as FrameworkElement, "");
        }

        // "down|move|up X Y" in root coordinates: to the topmost element under the point, then its ancestors.
        public void Input(string line)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length != 3 || !"down move up".Split(' ').Contains(words[0])
                || !double.TryParse(words[1], out double x) || !double.TryParse(words[2], out double y))
            {
                output.WriteLine("? expected: down|move|up X Y");
                return;
            }
            var point = new Point(x, y);
            var hit = VisualTreeHelper.FindElementsInHostCoordinates(point, Application.Current.RootVisual).FirstOrDefault();
            Run(() =>
            {
                for (var e = hit as FrameworkElement; e != null; e = e.Parent as FrameworkElement)
                    e.OnMouse(words[0], new MouseEventArgs(point));
            });
            Show(Application.Current.RootVisual as FrameworkElement, "");
        }

        // The action, then the dispatcher's queue; what they throw goes to the app.
        static void Run(Action action)
        {
            for (; action != null; Deployment.Current.Dispatcher.Queue.TryDequeue(out action))
            {
                try
                {
                    action();
                }
                catch (Exception e) when (Application.Current?.OnUnhandledException(e) == true)
                {
                }
            }
        }

        // An element a line; a ListBox's items as its template shows them.
        void Show(FrameworkElement e, string indent)
        {
            if (e == null)
                return;
            string line = indent + e.GetType().Name + (e.Name == null ? "" : " " + e.Name);
            if (e is Panel panel && panel.Background is SolidColorBrush brush)
                line += " " + brush.Color;
            if (e is Image image)
                line += $" {(image.Source as BitmapImage)?.UriSource} at {e.GetValue(Canvas.LeftProperty)},{e.GetValue(Canvas.TopProperty)} {e.Width}x{e.Height}";
            output.WriteLine(line);
            if (e is ListBox list && list.ItemsSource != null)
                foreach (object item in list.ItemsSource)
                    output.WriteLine(indent + "  " + string.Join(" ", Regex.Matches(list.ItemTemplate.Markup, @"\{Binding (\w+)\}")
                        .Select(m => item.GetType().GetProperty(m.Groups[1].Value).GetValue(item))));
            foreach (var child in VisualTreeHelper.Children(e))
                Show(child, indent + "  ");
        }
    }
}
