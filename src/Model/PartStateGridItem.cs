/*
 * Holds a title and five on/off flags for one grid row, and raises PropertyChanged after each
 * assignment so that a bound view can refresh the matching cell.
 */
namespace Fiber.Model
{

    public class PartStateGridItem : System.ComponentModel.INotifyPropertyChanged
    {
        private string title;
        private bool except;
        private bool alert;
        private bool shadowStat;
        private bool isBroken;
        private bool sensorBatteryLow;

        public string Title
        {
            get => title; set
            {
                title = value;
                // The name passed must match the property name exactly, or bindings listening for
                // Title will not refresh; the event fires on every assignment, even when the value
                // is unchanged.
                OnPropertyChanged("Title");
            }
        }

        public bool Except
        {
            get => except; set
            {
                except = value;
                OnPropertyChanged("Except");
            }
        }

        public bool Alert
        {
            get => alert; set
            {
                alert = value;
                OnPropertyChanged("Alert");
            }
        }

        public bool ShadowStat
        {
            get => shadowStat; set
            {
                shadowStat = value;
                OnPropertyChanged("ShadowStat");
            }
        }

        public bool IsBroken
        {
            get => isBroken; set
            {
                isBroken = value;
                OnPropertyChanged("IsBroken");
            }
        }

        public bool SensorBatteryLow
        {
            get => sensorBatteryLow; set
            {
                sensorBatteryLow = value;
                OnPropertyChanged("SensorBatteryLow");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Called with no argument, the name is empty, which binding listeners treat as every
        /// property having changed.
        /// </summary>
        public void OnPropertyChanged(string propertyName = "")
        {
            // With no subscribers the null-conditional call does nothing.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

    }
}
