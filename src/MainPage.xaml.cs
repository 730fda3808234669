using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls.DragDrop;

namespace DragCanvasTest
{
    public partial class MainPage : UserControl
    {
        /// <summary>
        /// Backs the source list; removing an item here takes it out of the list once it has been
        /// dropped on the canvas.
        /// </summary>
        private ObservableCollection<ImageItem> imgItems = new ObservableCollection<ImageItem> ();

        public MainPage()
        {
            InitializeComponent();
            // The four handlers are attached to the page itself, so drags from the list and from
            // placed images both reach them through routing.
            RadDragAndDropManager.AddDragQueryHandler(this, onDragQuery);
            RadDragAndDropManager.AddDropQueryHandler(this, onDropQuery);
            RadDragAndDropManager.AddDragInfoHandler(this, onDragInfo);
            RadDragAndDropManager.AddDropInfoHandler(this, onDropInfo);
            FillImgItems();
            SourceBox.ItemsSource = imgItems;
        }

        // Set the items for the source box. Use images stored in the Images subfolder (Resource File).
        private void FillImgItems()
        {
            // Builds 9 items, "Item 1-1" to "Item 3-3"; each group of three reuses the same three
            // image files, so names differ while sources repeat.
            for (int i = 1; i < 4; i++)
            {
                for (int y = 1; y <= 3; y++)
                {
                    ImageItem imgItem = new ImageItem();
                    imgItem.ItemName = "Item " + i.ToString() + "-" + y.ToString();
                    imgItem.ImgSource = "Images/iph00" + y.ToString() + ".JPG";
                    imgItems.Add(imgItem);
                }
            }
        }

        private void onDragQuery(object sender, DragDropQueryEventArgs e)
        {
            // Exact type check: anything other than a ListBox source is treated as a placed Image
            // in the else branch.
            if (e.Options.Source.GetType() == typeof(ListBox))
            {
                ListBox listBoxSource = e.Options.Source as ListBox;
                if (e.Options.Status == DragStatus.DragQuery)
                {
                    // The payload is the selected data item, not the ListBoxItem, so the drop side
                    // checks for ImageItem.
                    e.Options.Payload = listBoxSource.SelectedItem;

                    ContentControl dragCue = new ContentControl();
                    // The drag cue reuses the list's item template so it looks like the dragged
                    // row.
                    dragCue.ContentTemplate = LayoutRoot.Resources["DragTemplate"] as DataTemplate;
                    dragCue.Content = listBoxSource.SelectedItem;
                    e.Options.DragCue = dragCue;

                    e.Options.ArrowCue = RadDragAndDropManager.GenerateArrowCue();
                    e.QueryResult = true;
                }
            }
            else
            {
                Image imageSource = e.Options.Source as Image;
                if (e.Options.Status == DragStatus.DragQuery)
                {
                    e.Options.Payload = imageSource;

                    ContentControl dragCue = new ContentControl();
                    // The cue is a semi-transparent copy of the placed image at the same size.
                    Image cueImage = new Image() {
                        Source = imageSource.Source, 
                        Width = imageSource.Width, 
                        Height = imageSource.Height, 
                        Stretch = Stretch.Fill, 
                        Opacity = 0.7 
                    };

                    dragCue.Content = cueImage;
                    e.Options.DragCue = dragCue;
                    e.Options.ArrowCue = RadDragAndDropManager.GenerateArrowCue();
                    e.QueryResult = true;
                }
 
            }
            // Set regardless of status or source, so every drag query on this page is accepted.
            e.QueryResult = true;
        }

        // Determine if a drop can be made at a destination.
        private void onDropQuery(object sender, DragDropQueryEventArgs e)
        {
            // The payload type decides which source the drop came from; a null payload (nothing
            // selected) goes to the Image branch and is refused.
            if (e.Options.Payload?.GetType() == typeof(ImageItem))
            {   // Drop is coming from the ListBox.
                ImageItem payLoad = e.Options.Payload as ImageItem;
                e.QueryResult = (payLoad != null);
            }
            else
            {   // Drop is coming from the Canvas.
                Image payLoad = e.Options.Payload as Image;
                e.QueryResult = (payLoad != null);
            }
        }

        /// <summary>
        /// Cleans up the source once the drag is complete; placing the image itself happens in
        /// onDropInfo.
        /// </summary>
        private void onDragInfo(object sender, DragDropEventArgs e)
        {
            if (e.Options.Source.GetType() == typeof(ListBox))
            {
                ImageItem imgItemContent = e.Options.Payload as ImageItem;

                if (e.Options.Status == DragStatus.DragComplete)
                {
                    // Only a completed drop on a Canvas takes the item out of the list; drops
                    // elsewhere leave it in place.
                    if (imgItemContent != null
                        && e.Options.Destination.GetType() == typeof(Canvas))
                    {   // Drop is complete and drop destination is the Canvas.
                        imgItems.Remove(imgItemContent);  
                    }
                }
            }
            else
            {
                // A placed image's parent is the canvas it currently sits on.
                Canvas canvasSource = e.Options.Source.Parent as Canvas;
                Canvas canvasDestination = e.Options.Destination as Canvas;                
                Image payLoad = e.Options.Payload as Image;
                if (e.Options.Status == DragStatus.DragComplete)
                {
                    // Removing it when source and destination are the same canvas would take the
                    // image off the screen.
                    if (payLoad != null
                        && canvasSource.Children.Contains(payLoad)
                        && canvasSource != canvasDestination) // Remove Image from source canvas only if different from destination canvas. Otherwise blank canvas will show.
                    {   // Drop is complete and drop destination is the Canvas.
                        canvasSource.Children.Remove(payLoad);  
                    }
                }
            }
        }

        private void onDropInfo(object sender, DragDropEventArgs e)
        {
            if (e.Options.Source.GetType() == typeof(ListBox))
            {
                Canvas canvasDest = e.Options.Destination as Canvas;
                ImageItem imgItemContent = e.Options.Payload as ImageItem;

                // Yellow while the pointer is over a valid drop target; any other status restores
                // gray.
                if (e.Options.Status == DragStatus.DropQuery)
                {   // Check if over drop destination
                    canvasDest.Background = new SolidColorBrush(Colors.Yellow);
                }
                else
                { // revert back to original color
                    canvasDest.Background = new SolidColorBrush(Colors.Gray);
                }

                if (e.Options.Status == DragStatus.DropComplete)
                {   // The image is not being dragged from another canvas so it is new. Create a new Image w/ a data bound Source and add it as a child of Canvas.

                    // Get the drop Point. This will be used for positioning the image.
                    Point thisMousePointerPosition = e.Options.CurrentDragPoint;

                    // Create the new Image control
                    Image img = new Image();
                    img.Height = 100;
                    img.Width = 100;
                    img.Stretch = Stretch.Fill;
                    // The relative path is resolved against the application package.
                    BitmapImage bitmapImage = new BitmapImage(new Uri(imgItemContent.ImgSource, UriKind.RelativeOrAbsolute));
                    img.Source = bitmapImage;
                    // Keeps the original list item on the image.
                    img.Tag = imgItemContent;

                    // The image must be in the canvas before TransformToVisual so its position is
                    // measured in the same tree.
                    canvasDest.Children.Add(img);

                    // The drag point is in root coordinates; subtracting the canvas origin
                    // converts it to canvas coordinates.
                    GeneralTransform transform = canvasDest.TransformToVisual(Application.Current.RootVisual);
                    Point offset = transform.Transform(new Point(0, 0));                

                    // Centers the 100x100 image on the pointer: with the pointer at Y 300 and the
                    // canvas at Y 50, Top = 300 - (50 + 50) = 200.
                    img.SetValue(Canvas.TopProperty, thisMousePointerPosition.Y - (offset.Y + img.Height/2));
                    img.SetValue(Canvas.LeftProperty, thisMousePointerPosition.X - (offset.X + img.Width/2));
                    // Lets the new image be dragged again, which routes it through the Image
                    // branches.
                    RadDragAndDropManager.SetAllowDrag(img, true);
                }
            }
            else
            {
                Canvas canvasSource = e.Options.Source.Parent as Canvas;
                Canvas canvasDest = e.Options.Destination as Canvas;
                Image img = e.Options.Payload as Image;

                if (e.Options.Status == DragStatus.DropQuery)
                {   // Check if over drop destination

                    canvasDest.Background = new SolidColorBrush(Colors.Yellow);
                }
                else
                { // revert back to original color
                    canvasDest.Background = new SolidColorBrush(Colors.Gray);
                }

                if (e.Options.Status == DragStatus.DropComplete)
                {

                    // Only an image arriving from a different canvas is moved; it is taken off
                    // the source canvas and starts at 0,0.
                    if (!canvasDest.Children.Contains(img) && canvasSource != canvasDest) // If the image is in the process of being dragged within the source,
                                                              //  take it out the initial drop of the moving image. Doing so will render it invisible
                    {
                        canvasSource.Children.Remove(img);
                        canvasDest.Children.Add(img);
                        img.SetValue(Canvas.TopProperty, 0.0);
                        img.SetValue(Canvas.LeftProperty, 0.0);
                    }  
                    if (canvasSource.Children.Contains(img))
                    {
                        Point thisMousePointerPosition = e.Options.CurrentDragPoint;        // Current Mouse Pointer position to canvas           
                        Point origMousePointerPosition = e.Options.MouseClickPoint;         // Mouse Pointer position when the drag started
                        // Canvas.Top and Canvas.Left default to 0 when unset, so the conversion
                        // yields a number.
                        double origImageTop = Convert.ToDouble(img.GetValue(Canvas.TopProperty)); // Original Image Top                        
                        double origImageLeft = Convert.ToDouble(img.GetValue(Canvas.LeftProperty)); // Original Image Left                        
                        // Calculate new position
                        img.SetValue(Canvas.TopProperty, thisMousePointerPosition.Y - (origMousePointerPosition.Y - origImageTop));
                        // Keeps the pointer's offset within the image from drag start: pointer
                        // from 120 to 200 with Left 100 gives 200 - (120 - 100) = 180.
                        img.SetValue(Canvas.LeftProperty, thisMousePointerPosition.X - (origMousePointerPosition.X - origImageLeft));
                    }
                }
                
            }
        }
    }
}
