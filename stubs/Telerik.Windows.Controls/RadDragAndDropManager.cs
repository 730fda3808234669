// Replacement for Telerik's drag-and-drop manager: follows the mouse through the Silverlight stand-in's events and hit test.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Telerik.Windows.Controls.DragDrop
{
    // DropCancel: the pointer left a drop target.
    public enum DragStatus { DragQuery, DropQuery, DropCancel, DropComplete, DragComplete }

    public class DragDropOptions
    {
        public FrameworkElement Source { get; set; }
        public FrameworkElement Destination { get; set; }
        public object Payload { get; set; }
        public object DragCue { get; set; }
        public object ArrowCue { get; set; }
        public DragStatus Status { get; set; }
        public Point CurrentDragPoint { get; set; }
        public Point MouseClickPoint { get; set; }
    }

    public class DragDropEventArgs : EventArgs
    {
        public DragDropEventArgs(DragDropOptions options) => Options = options;

        public DragDropOptions Options { get; }
    }

    public class DragDropQueryEventArgs : DragDropEventArgs
    {
        public DragDropQueryEventArgs(DragDropOptions options) : base(options) { }

        public bool QueryResult { get; set; }
    }

    // One drag at a time, as there is one mouse.
    public static class RadDragAndDropManager
    {
        public static readonly DependencyProperty AllowDragProperty = DependencyProperty.RegisterAttached(typeof(bool), false);
        public static readonly DependencyProperty AllowDropProperty = DependencyProperty.RegisterAttached(typeof(bool), false);

        static readonly Dictionary<UIElement, EventHandler<DragDropQueryEventArgs>> dragQuery = new(), dropQuery = new();
        static readonly Dictionary<UIElement, EventHandler<DragDropEventArgs>> dragInfo = new(), dropInfo = new();
        static readonly HashSet<UIElement> followed = new();
        static FrameworkElement source, target;
        static DragDropOptions options;
        static bool accepted;

        public static void SetAllowDrag(DependencyObject element, bool value) => element.SetValue(AllowDragProperty, value);

        public static ContentControl GenerateArrowCue() => new ContentControl();

        public static void AddDragQueryHandler(UIElement element, EventHandler<DragDropQueryEventArgs> handler) => Add(dragQuery, element, handler);

        public static void AddDropQueryHandler(UIElement element, EventHandler<DragDropQueryEventArgs> handler) => Add(dropQuery, element, handler);

        public static void AddDragInfoHandler(UIElement element, EventHandler<DragDropEventArgs> handler) => Add(dragInfo, element, handler);

        public static void AddDropInfoHandler(UIElement element, EventHandler<DragDropEventArgs> handler) => Add(dropInfo, element, handler);

        static void Add<T>(Dictionary<UIElement, EventHandler<T>> handlers, UIElement element, EventHandler<T> handler)
        {
            handlers[element] = handlers.GetValueOrDefault(element) + handler;
            if (followed.Add(element))
            {
                element.MouseLeftButtonDown += Down;
                element.MouseMove += (sender, e) => Move((UIElement)sender, e.GetPosition(null));
                element.MouseLeftButtonUp += Up;
            }
        }

        // Up the Parent chain to every element with a handler, which is the sender; true if a query is accepted.
        static bool Raise<T>(Dictionary<UIElement, EventHandler<T>> handlers, FrameworkElement from, DragStatus status)
        {
            options.Status = status;
            var args = new DragDropQueryEventArgs(options);
            for (var e = from; e != null; e = e.Parent as FrameworkElement)
                if (handlers.TryGetValue(e, out var handler))
                    handler(e, (T)(object)args);
            return args.QueryResult;
        }

        // The topmost element under the point, or its nearest ancestor, that allows it.
        static FrameworkElement Find(UIElement root, Point point, DependencyProperty allow)
        {
            var e = VisualTreeHelper.FindElementsInHostCoordinates(point, root).FirstOrDefault() as FrameworkElement;
            while (e != null && !(bool)e.GetValue(allow))
                e = e.Parent as FrameworkElement;
            return e;
        }

        static void Down(object sender, MouseEventArgs e)
        {
            options = new DragDropOptions { MouseClickPoint = e.GetPosition(null) };
            source = Find((UIElement)sender, options.MouseClickPoint, AllowDragProperty);
            target = null;
            accepted = false;
        }

        static void Move(UIElement root, Point point)
        {
            if (source == null)
                return;
            options.CurrentDragPoint = point;
            if (options.Source == null && !Raise(dragQuery, options.Source = source, DragStatus.DragQuery))
            {
                source = null;
                return;
            }
            var over = Find(root, point, AllowDropProperty);
            if (over == target)
                return;
            if (target != null)
                Raise(dropInfo, target, DragStatus.DropCancel);
            target = over;
            accepted = target != null && Raise(dropQuery, options.Destination = target, DragStatus.DropQuery);
            if (accepted)
                Raise(dropInfo, target, DragStatus.DropQuery);
        }

        static void Up(object sender, MouseEventArgs e)
        {
            if (options?.Source != null)
                Move((UIElement)sender, e.GetPosition(null));
            if (source != null && accepted)
            {
                Raise(dropInfo, target, DragStatus.DropComplete);
                Raise(dragInfo, source, DragStatus.DragComplete);
            }
            source = null;
        }
    }
}
