/*
 * Bindable list entry with an active flag and a text title. Setting the title also parses it into
 * a numeric ID, and a read-only property adds a prefix to the title for display.
 */
using System;

namespace Fiber.Model
{
    public class ListedItem : INPC
    {
        private bool active;
        public bool Active
        {
            get { return active; }
            set { active = value; OnPropertyChanged("Active"); }
        }

        string title;
        public string TitleInd
        {
            get { return title; }
            set {
                title = value;
                // TryParse writes straight into iD, so a title of "7" gives ID 7, while null or
                // "A1" gives -1.
                if (!Int32.TryParse(title, out iD)) 
                    iD = -1;
                OnPropertyChanged("TitleInd"); }
        }

        int iD;
        public int ID
        {
            get { return iD; }
            set { iD = value; OnPropertyChanged("TitleInd"); }
        }

        public string TitleZoneAndInd
        {
            get { return "Зона "+title; }
        }
    }
}
