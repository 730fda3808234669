/*
 * Holds a display name and an image path for one item, raising PropertyChanged whenever either
 * actually changes so that bound views refresh.
 */
using System.ComponentModel;

namespace DragCanvasTest
{
    public class ImageItem : INotifyPropertyChanged
    {
        private string itemName;
        private string imgSource;

        public string ItemName
        {
            get { return itemName; }
            set
            {
                // Assigning an equal string leaves the field alone and raises no event.
                if (value != itemName)
                {
                    itemName = value;
                    NotifyPropertyChanged("ItemName");
                }
            }
        }

        public string ImgSource
        {
            get { return imgSource; }
            set
            {
                if (value != imgSource)
                {
                    imgSource = value;
                    NotifyPropertyChanged("ImgSource");
                }
            }
        }

        // Implement INotifyPropertyChanged members.
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, so nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

}
