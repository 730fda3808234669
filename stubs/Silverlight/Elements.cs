// Stand-in for Silverlight's element tree, controls, media and mouse input: no rendering, layout and hit test on demand.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows
{
    public struct Point
    {
        public Point(double x, double y) => (X, Y) = (x, y);

        public double X, Y;
    }

    public struct GridLength
    {
        internal double Value;
        internal bool IsStar;
    }

    public class DependencyProperty
    {
        internal Type PropertyType;
        internal object DefaultValue;

        public static DependencyProperty RegisterAttached(Type propertyType, object defaultValue) =>
            new DependencyProperty { PropertyType = propertyType, DefaultValue = defaultValue };
    }

    public class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        /// <summary>
        /// This stub stores any value without a type check, whereas Silverlight rejects a value of
        /// the wrong type with an exception.
        /// </summary>
        public void SetValue(DependencyProperty dp, object value) => values[dp] = value;

        public object GetValue(DependencyProperty dp) => values.TryGetValue(dp, out object v) ? v : dp.DefaultValue;
    }

    public class ResourceDictionary : Dictionary<object, object> { }

    public class DataTemplate
    {
        internal string Markup;
    }

    public class UIElement : DependencyObject
    {
        /// <summary>
        /// Opacity defaults to 0 here, whereas Silverlight's default is 1.
        /// </summary>
        public double Opacity { get; set; }
        public event MouseEventHandler MouseLeftButtonDown, MouseLeftButtonUp, MouseMove;

        public GeneralTransform TransformToVisual(UIElement visual)
        {
            var from = VisualTreeHelper.Bounds((FrameworkElement)this);
            var to = visual == null ? default : VisualTreeHelper.Bounds((FrameworkElement)visual);
            return new GeneralTransform(from.X - to.X, from.Y - to.Y);
        }

        internal void OnMouse(string action, MouseEventArgs e) =>
            (action == "down" ? MouseLeftButtonDown : action == "up" ? MouseLeftButtonUp : MouseMove)?.Invoke(this, e);
    }

    public class FrameworkElement : UIElement
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public string Name { get; set; }
        public object Tag { get; set; }
        public DependencyObject Parent { get; internal set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        public object FindName(string name) =>
            Name == name ? this : VisualTreeHelper.Children(this).Select(c => c.FindName(name)).FirstOrDefault(found => found != null);
    }
}

namespace System.Windows.Input
{
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);

    public class MouseEventArgs : EventArgs
    {
        readonly Point position;

        internal MouseEventArgs(Point position) => this.position = position;

        public Point GetPosition(UIElement relativeTo)
        {
            var origin = relativeTo?.TransformToVisual(null).Transform(new Point()) ?? new Point();
            return new Point(position.X - origin.X, position.Y - origin.Y);
        }
    }
}

namespace System.Windows.Controls
{
    public class UIElementCollection : Collection<UIElement>
    {
        readonly FrameworkElement owner;

        internal UIElementCollection(FrameworkElement owner) => this.owner = owner;

        protected override void InsertItem(int index, UIElement item)
        {
            if (((FrameworkElement)item).Parent != null)
                throw new InvalidOperationException();
            base.InsertItem(index, item);
            ((FrameworkElement)item).Parent = owner;
        }

        protected override void RemoveItem(int index)
        {
            ((FrameworkElement)this[index]).Parent = null;
            base.RemoveItem(index);
        }
    }

    public class Panel : FrameworkElement
    {
        public Panel() => Children = new UIElementCollection(this);

        public UIElementCollection Children { get; }
        public Brush Background { get; set; }
    }

    public class ColumnDefinition
    {
        public GridLength Width { get; set; }
    }

    public class Grid : Panel
    {
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached(typeof(int), 0);

        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();
    }

    public class Canvas : Panel
    {
        public static readonly DependencyProperty LeftProperty = DependencyProperty.RegisterAttached(typeof(double), 0.0);
        public static readonly DependencyProperty TopProperty = DependencyProperty.RegisterAttached(typeof(double), 0.0);
    }

    public class UserControl : FrameworkElement
    {
        UIElement content;

        public UIElement Content
        {
            get => content;
            // Setting null throws NullReferenceException in this stub, and the old content keeps
            // this control as its Parent. Silverlight accepts null.
            set => ((FrameworkElement)(content = value)).Parent = this;
        }
    }

    public class ContentControl : FrameworkElement
    {
        /// <summary>
        /// UIElement content here gets no Parent, and VisualTreeHelper.Children skips it, so it is
        /// neither hit-tested nor printed. In Silverlight, a ContentControl's UIElement content
        /// joins the visual tree.
        /// </summary>
        public object Content { get; set; }
        public DataTemplate ContentTemplate { get; set; }
    }

    public class ListBox : FrameworkElement
    {
        // A press selects the item of the row under it (rows 50 px, the template's picture).
        public ListBox() => MouseLeftButtonDown += (sender, e) =>
            SelectedItem = ItemsSource?.Cast<object>().ElementAtOrDefault((int)(e.GetPosition(this).Y / 50));

        public IEnumerable ItemsSource { get; set; }
        public object SelectedItem { get; set; }
        public DataTemplate ItemTemplate { get; set; }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
        public Stretch Stretch { get; set; }
    }
}

namespace System.Windows.Media
{
    public struct Color
    {
        internal uint Argb;

        public override string ToString() => $"#{Argb:X8}";
    }

    public static class Colors
    {
        public static Color Gray => new Color { Argb = 0xFF808080 };
        public static Color White => new Color { Argb = 0xFFFFFFFF };
        public static Color Yellow => new Color { Argb = 0xFFFFFF00 };
    }

    public class Brush { }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) => Color = color;

        public Color Color { get; set; }
    }

    public enum Stretch { Fill }

    public class ImageSource { }

    public class GeneralTransform
    {
        readonly double x, y;

        internal GeneralTransform(double x, double y) => (this.x, this.y) = (x, y);

        public Point Transform(Point point) => new Point(point.X + x, point.Y + y);
    }

    public static class VisualTreeHelper
    {
        internal const double HostWidth = 800, HostHeight = 600;

        internal static IEnumerable<FrameworkElement> Children(FrameworkElement e) =>
            e is Panel p ? p.Children.Cast<FrameworkElement>() : e is UserControl u && u.Content != null ? new[] { (FrameworkElement)u.Content } : Enumerable.Empty<FrameworkElement>();

        // In root coordinates: the root fills the plug-in's area, a Grid gives each child its column,
        // a Canvas places a child at Left/Top with its Width/Height, other parents pass their area on.
        internal static (double X, double Y, double Width, double Height) Bounds(FrameworkElement e)
        {
            if (!(e.Parent is FrameworkElement parent))
                return (0, 0, HostWidth, HostHeight);
            var area = Bounds(parent);
            if (parent is Canvas)
                return (area.X + (double)e.GetValue(Canvas.LeftProperty), area.Y + (double)e.GetValue(Canvas.TopProperty), e.Width, e.Height);
            if (!(parent is Grid grid) || grid.ColumnDefinitions.Count == 0)
                return area;
            var columns = grid.ColumnDefinitions.Select(c => c.Width).ToList();
            double rest = area.Width - columns.Where(w => !w.IsStar).Sum(w => w.Value), stars = columns.Where(w => w.IsStar).Sum(w => w.Value);
            var widths = columns.Select(w => w.IsStar ? rest * w.Value / stars : w.Value).ToList();
            int column = (int)e.GetValue(Grid.ColumnProperty);
            return (area.X + widths.Take(column).Sum(), area.Y, widths[column], area.Height);
        }

        // Topmost first: later children lie above earlier ones, and every element above its parent.
        public static IEnumerable<UIElement> FindElementsInHostCoordinates(Point intersectingPoint, UIElement subtree)
        {
            var e = (FrameworkElement)subtree;
            foreach (var child in Children(e).Reverse())
                foreach (var hit in FindElementsInHostCoordinates(intersectingPoint, child))
                    yield return hit;
            var b = Bounds(e);
            if (intersectingPoint.X >= b.X && intersectingPoint.X < b.X + b.Width && intersectingPoint.Y >= b.Y && intersectingPoint.Y < b.Y + b.Height)
                yield return e;
        }
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage : ImageSource
    {
        public BitmapImage(Uri uriSource) => UriSource = uriSource;

        public Uri UriSource { get; set; }
    }
}
