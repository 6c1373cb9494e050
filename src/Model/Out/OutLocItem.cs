/*
 * Bindable pair of a title and a module name; each setter raises a change notification named after
 * its property.
 */
namespace Fiber.Model.Out
{
    public class OutLocItem : INPC
    {
        private string t;
        private string modul;
        public string Title
        {
            get => t;
            set
            {
                t = value;
                OnPropertyChanged("Title");
            }
        }

        public string Modul
        {
            get => modul;
            set
            {
                modul = value;
                OnPropertyChanged("Modul");
            }
        }

        /// <summary>
        /// Assigns through the setters, so notifications fire during construction as well.
        /// </summary>
        public OutLocItem(string titl, string modul)
        {
            Title = titl;
            Modul = modul;
        }
    }
}
