/*
 * Holds the configuration's general settings as a flat set of bindable values. Each property
 * stores into its own private field and calls OnPropertyChanged with its own name, with no
 * validation and no link between properties.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Fiber.Model
{
    /// <summary>
    /// General settings of configuration
    /// </summary>
    public class ObjItem : INPC
    {
        #region Variables

        /// <summary>
        /// Stored as a decimal, so fractional offsets such as 5.5 are kept exactly. Nothing limits
        /// the range.
        /// </summary>
        private decimal timeZone;
        private bool summerTime;
        private int idSys;
        /// <summary>
        /// Description starts as an empty string, while Phone and Adress stay null until first
        /// assigned. Code that formats them should allow for null.
        /// </summary>
        private string description = "";
        private string phone;
        private string adress;
        private bool pultChangePart;
        /// <summary>
        /// The five DisArmed flags are independent switches. Setting one neither clears nor changes
        /// any other.
        /// </summary>
        private bool disArmedIfAC;
        private bool disArmedIfBat;
        private bool disArmed24;
        private bool disArmedIfBase;
        private bool disArmedIfTamper;
        private bool disableKeepConnect;
        private bool enableDifferentSet;

        #endregion

        #region Public properties

        public decimal TimeZone
        {
            get => timeZone;
            set
            {
                timeZone = value;
                OnPropertyChanged("TimeZone");
            }
        }

        /// <summary>
        /// SummerTime is a plain flag kept next to TimeZone. Neither property adjusts the other
        /// when set.
        /// </summary>
        public bool SummerTime
        {
            get => summerTime;
            set
            {
                summerTime = value;
                OnPropertyChanged("SummerTime");
            }
        }

        /// <summary>
        /// IdSys has no bounds check, so whatever int is set is stored and reported as it is.
        /// </summary>
        public int IdSys
        {
            get => idSys;
            set
            {
                idSys = value;
                OnPropertyChanged("IdSys");
            }
        }

        public string Description
        {
            get => description;
            set
            {
                description = value;
                OnPropertyChanged("Description");
            }
        }

        public string Phone
        {
            get => phone;
            set
            {
                phone = value;
                OnPropertyChanged("Phone");
            }
        }

        public string Adress
        {
            get => adress;
            set
            {
                adress = value;
                OnPropertyChanged("Adress");
            }
        }

        public bool PultChangePart
        {
            get => pultChangePart;
            set
            {
                pultChangePart = value;
                OnPropertyChanged("PultChangePart");
            }
        }

        public bool DisArmedIfAC
        {
            get => disArmedIfAC;
            set
            {
                disArmedIfAC = value;
                OnPropertyChanged("DisArmedIfAC");
            }
        }

        public bool DisArmedIfBat
        {
            get => disArmedIfBat;
            set
            {
                disArmedIfBat = value;
                OnPropertyChanged("DisArmedIfBat");
            }
        }

        public bool DisArmed24
        {
            get => disArmed24;
            set
            {
                disArmed24 = value;
                OnPropertyChanged("DisArmed24");
            }
        }

        public bool DisArmedIfBase
        {
            get => disArmedIfBase;
            set
            {
                disArmedIfBase = value;
                OnPropertyChanged("DisArmedIfBase");
            }
        }

        public bool DisArmedIfTamper
        {
            get => disArmedIfTamper;
            set
            {
                disArmedIfTamper = value;
                OnPropertyChanged("DisArmedIfTamper");
            }
        }

        public bool DisableKeepConnect
        {
            get => disableKeepConnect;
            set
            {
                disableKeepConnect = value;
                OnPropertyChanged("DisableKeepConnect");
            }
        }

        public bool EnableDifferentSet
        {
            get => enableDifferentSet;
            set
            {
                enableDifferentSet = value;
                OnPropertyChanged("EnableDifferentSet");
            }
        }
        #endregion
    }
}
