using System.ComponentModel;

namespace DragCanvasTest
{
    /// <summary>
    /// Data item shown in the list and carried as the drag payload.
    /// </summary>
    public class ImageItem : INotifyPropertyChanged
    {
        private string itemName;
        private string imgSource;

        public string ItemName
        {
            get { return itemName; }
            set
            {
                // The event is never raised, so bound views do not see changes made after binding.
                if (value != itemName)
                {
                    itemName = value;
                }
            }
        }

        public string ImgSource
        {
            get { return imgSource; }
            set
            {
                // ImgSource is a relative path later passed to a Uri when the image is placed.
                if (value != imgSource)
                {
                    imgSource = value;
                }
            }
        }

        // Implement INotifyPropertyChanged members.
        public event PropertyChangedEventHandler PropertyChanged;
    }

}
