/*
 * A grid row model that pairs a title with a flag. Each setter raises PropertyChanged with its
 * property's name, so bound cells refresh whenever Title or Val is assigned.
 */
using System;
using System.ComponentModel;

namespace Fiber.View
{
    class ModStatusGridItem : INotifyPropertyChanged
    {
        private String title;
        private Boolean val;

        public String Title
        {
            get { return title; }
            set { title = value; OnPropertyChanged("Title"); }
        }

        public Boolean Val
        {
            get { return val; }
            set { val = value; OnPropertyChanged("Val"); }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName = "")
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
