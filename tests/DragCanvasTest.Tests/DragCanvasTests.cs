using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SilverlightHost;
using Telerik.Windows.Controls.DragDrop;
using Xunit;

namespace DragCanvasTest.Tests
{
    // Through the plug-in's 800x600 area: the list is the first 200 px, rows 50 px high, the canvas the rest.
    public class DragCanvasTests
    {
        /// <summary>
        /// CanvasX is the canvas column's left edge in root coordinates, so a canvas-relative Left
        /// is the pointer's X minus 200.
        /// </summary>
        const double CanvasX = 200, RowHeight = 50;
        readonly StringWriter screen = new StringWriter();
        readonly Plugin plugin;

        public DragCanvasTests()
        {
            plugin = new Plugin(screen);
            plugin.Start();
        }

        MainPage Page => (MainPage)Application.Current.RootVisual;
        Canvas Canvas => (Canvas)Page.FindName("CanvasOne");
        Color CanvasColor => ((SolidColorBrush)Canvas.Background).Color;
        ImageItem[] Items => ((ListBox)Page.FindName("SourceBox")).ItemsSource.Cast<ImageItem>().ToArray();

        void Input(params string[] lines) => Array.ForEach(lines, plugin.Input);

        [Fact]
        public void StartShowsTheNineItemsAndAGrayCanvas()
        {
            // The ListBox prints each item as its template's bound values joined by spaces, so
            // item y of group i reads as the picture path, then the caption.
            for (int i = 1; i <= 3; i++)
                for (int y = 1; y <= 3; y++)
                    Assert.Contains($"Images/iph00{y}.JPG Item {i}-{y}\n", screen.ToString());
            Assert.Contains("Canvas CanvasOne #FF808080", screen.ToString());
        }

        [Fact]
        public void AnUnhandledErrorIsHandledAndReportedToTheHostingPage()
        {
            // The queued action runs after the move's own action inside Plugin.Run, which hands
            // its exception to OnUnhandledException. The expected page text has the message's
            // double quotes turned into single quotes.
            Deployment.Current.Dispatcher.BeginInvoke(() => throw new InvalidOperationException("a \"bad\" item"));
            Input("move 10 10");
            Assert.Contains("page: throw new Error(\"Unhandled Error in Silverlight Application a 'bad' item", screen.ToString());
            // The plug-in keeps working after the handled error: the later input still prints the
            // whole tree, ending with the canvas line.
            Input("down 10 10", "up 10 10");
            Assert.EndsWith("Canvas CanvasOne #FF808080\n", screen.ToString());
        }

        [Fact]
        public void AnItemDroppedOnTheCanvasIsPlacedUnderThePointerAndLeavesTheList()
        {
            const double x = 400, y = 300;
            ImageItem second = Items[1];
            // Y 75 falls in row 75 / 50 = 1, which is the second item. The test expects the canvas
            // to turn yellow while the drag is over it.
            Input($"down 100 {1.5 * RowHeight}", $"move {x} {y}");
            Assert.Equal(Colors.Yellow, CanvasColor);

            Input($"up {x} {y}");
            var image = (Image)Assert.Single(Canvas.Children);
            Assert.Equal("Images/iph002.JPG", ((BitmapImage)image.Source).UriSource.OriginalString);
            // The image is 100 by 100 and centred on the pointer: Left = 400 - 200 - 50 = 150 and
            // Top = 300 - 50 = 250.
            Assert.Equal((x - CanvasX - 50, y - 50, 100.0, 100.0), ((double)image.GetValue(Canvas.LeftProperty), (double)image.GetValue(Canvas.TopProperty), image.Width, image.Height));
            Assert.Same(second, image.Tag);
            Assert.Equal(8, Items.Length);
            Assert.DoesNotContain(second, Items);
            Assert.Equal(Colors.Gray, CanvasColor);
        }

        // Released over the list; pressed below the last row (rows 50 px, nine items), so nothing selected.
        [Theory]
        [InlineData("down 100 75", "move 400 300", "move 100 300", "up 100 300")]
        [InlineData("down 100 475", "move 400 300", "up 400 300")]
        public void ADragNotDroppedOnTheCanvasChangesNothing(params string[] lines)
        {
            // The first case drags onto the canvas and back over the list. The second presses at
            // row 475 / 50 = 9, past the last index 8, so ElementAtOrDefault leaves SelectedItem
            // null.
            Input(lines);
            Assert.Empty(Canvas.Children);
            Assert.Equal(9, Items.Length);
            Assert.Equal(Colors.Gray, CanvasColor);
            Assert.DoesNotContain("page:", screen.ToString());
        }

        [Fact]
        public void APlacedImageMovesWithThePointer()
        {
            Input($"down 100 {0.5 * RowHeight}", "move 400 300", "up 400 300");
            var image = Canvas.Children.Single();
            double left = (double)image.GetValue(Canvas.LeftProperty), top = (double)image.GetValue(Canvas.TopProperty);

            // In root coordinates the image spans X 350 to 450 and Y 250 to 350, so the press at
            // 410,290 lands on it. Moving by 100,50 should shift Left and Top by the same amounts.
            Input("down 410 290", "move 510 340", "up 510 340");
            Assert.Same(image, Assert.Single(Canvas.Children));
            Assert.Equal((left + 100, top + 50), ((double)image.GetValue(Canvas.LeftProperty), (double)image.GetValue(Canvas.TopProperty)));

            // Then onto a second canvas, laid over the list.
            var other = new Canvas();
            // With no Grid.Column set, the new canvas takes column 0, over the list. As the Grid's
            // last child it is hit before the list, and AllowDrop lets Find stop at it.
            other.SetValue(RadDragAndDropManager.AllowDropProperty, true);
            ((Grid)Page.Content).Children.Add(other);
            Input("down 510 340", "move 100 300", "up 100 300");
            Assert.Same(image, Assert.Single(other.Children));
            Assert.Empty(Canvas.Children);
        }
    }
}
