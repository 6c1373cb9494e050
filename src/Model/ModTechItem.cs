/*
 * Bindable model for one listed entry's technical readings: a set of voltage and current values
 * kept as text, a refresh flag and an attached workspace object. Each setter raises its own change
 * notification.
 */
namespace Fiber.Model
{
    public class ModTechItem : ListedItem
    {
        /// <summary>
        /// Held as object, so whatever view or model the caller attaches is stored without any type
        /// check.
        /// </summary>
        object modTechWorkspace;
        public object ModTechWorkspace
        {
            get { return modTechWorkspace; }
            set { modTechWorkspace = value; OnPropertyChanged("ModTechWorkspace"); }
        }

        /// <summary>
        /// Readings are stored as strings exactly as given, so any units, rounding or parsing
        /// belong to the code that sets them; nothing here converts or validates them.
        /// </summary>
        string chargeCurrent;
        public string ChargeCurrent
        {
            get { return chargeCurrent; }
            set { chargeCurrent = value; OnPropertyChanged("ChargeCurrent"); }
        }

        string u5Pult;
        public string U5Pult
        {
            get { return u5Pult; }
            set { u5Pult = value; OnPropertyChanged("U5Pult"); }
        }

        string u12Bat;
        public string U12Bat
        {
            get { return u12Bat; }
            set { u12Bat = value; OnPropertyChanged("U12Bat"); }
        }

        string u220;
        public string U220
        {
            get { return u220; }
            set { u220 = value; OnPropertyChanged("U220"); }
        }

        string u5Internal;
        public string U5Internal
        {
            get { return u5Internal; }
            set { u5Internal = value; OnPropertyChanged("U5Internal"); }
        }

        string u12Device;
        public string U12Device
        {
            get { return u12Device; }
            set { u12Device = value; OnPropertyChanged("U12Device"); }
        }

        string uExternal;
        public string UExternal
        {
            get { return uExternal; }
            set { uExternal = value; OnPropertyChanged("UExternal"); }
        }

        string u24Out;
        public string U24Out
        {
            get { return u24Out; }
            set { u24Out = value; OnPropertyChanged("U24Out"); }
        }


        string u12Fire;
        public string U12Fire
        {
            get { return u12Fire; }
            set { u12Fire = value; OnPropertyChanged("U12Fire"); }
        }

        string uForLoad;
        public string UForLoad
        {
            get { return uForLoad; }
            set { uForLoad = value; OnPropertyChanged("UForLoad"); }
        }

        string uGsm;
        public string UGsm
        {
            get { return uGsm; }
            set { uGsm = value; OnPropertyChanged("UGsm"); }
        }

        string u3;
        public string U3
        {
            get { return u3; }
            set { u3 = value; OnPropertyChanged("U3"); }
        }

        /// <summary>
        /// Only stored and announced here; what reacts to Refresh depends on the bindings and
        /// listeners of the change event.
        /// </summary>
        bool refresh;
        public bool Refresh
        {
            get { return refresh; }
            set { refresh = value; OnPropertyChanged("Refresh"); }
        }
    }
}
