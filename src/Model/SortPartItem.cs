/*
 * Bindable row for a part, made of title text, availability text and a text brush; each setter
 * raises its change notification.
 */
using System.Windows.Media;


namespace Fiber.Model
{
    public class SortPartItem : INPC
    {
        private string title;
        
        /// <summary>
        /// Rows start in dark red until a caller assigns another brush.
        /// </summary>
        private SolidColorBrush textColor = Brushes.DarkRed;
        private string partAvailable;

        public string TitleInd
        {
            get { return title; }
            set { title = value; OnPropertyChanged("TitleInd"); }
        }
        public SolidColorBrush TextColor
        {
            get { return textColor; }
            set { textColor = value; OnPropertyChanged("TextColor"); }
        }
        public string PartAvailable
        {
            get { return partAvailable; }
            set { partAvailable = value; OnPropertyChanged("PartAvailable"); }
        }

    }
}
