/*
 * Two bindable row types. Each property setter stores the value and raises a change notification
 * through the INPC base, using the property's own name. Bound views therefore refresh on every
 * assignment, even when the value has not changed.
 */
using System.Windows;
using System.Windows.Media;
using Fiber.ModelRaw;

namespace Fiber.Model
{
    /// <summary>
    /// Row pairing a text title with the InAct flag; they start as null and false until they are
    /// assigned.
    /// </summary>
    public class OutStatusGridItem : INPC
    {
        private string t;
        private bool a;

        public string Title
        {
            get => t;
            set
            {
                t = value;
                OnPropertyChanged("Title");
            }
        }

        public bool InAct
        {
            get => a;
            set
            {
                a = value;
                OnPropertyChanged("InAct");
            }
        }
    }
    /// <summary>
    /// Zone state row; no setter checks its value, so Status and TextColor can disagree unless
    /// callers set them together.
    /// </summary>
    public class ZoneStateGridItem : INPC
    {
        private string shNum;
        private string type;
        private bool tamper;
        private string status;
        /// <summary>
        /// Text starts black, so a row shows in that colour until TextColor is assigned.
        /// </summary>
        private SolidColorBrush textColor = Brushes.Black;
        private string details;

        public string ShNum
        {
            get => shNum;
            set
            {
                shNum = value;
                OnPropertyChanged("ShNum");
            }
        }

        public string Type
        {
            get => type;
            set
            {
                type = value;
                OnPropertyChanged("Type");
            }
        }

        public bool Tamper
        {
            get => tamper;
            set
            {
                tamper = value;
                OnPropertyChanged("Tamper");
            }
        }

        public string Status
        {
            get => status;
            set
            {
                status = value;
                OnPropertyChanged("Status");
            }
        }

        public SolidColorBrush TextColor
        {
            get => textColor;
            set
            {
                textColor = value;
                OnPropertyChanged("TextColor");
            }
        }

        public string Details
        {
            get => details;
            set
            {
                details = value;
                OnPropertyChanged("Details");
            }
        }
    }

}
