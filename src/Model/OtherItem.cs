/*
 * Bindable settings model for two communication channels plus an RS-485 selector, time zone and
 * summer time. Each channel has a list of info types, a chosen info-type text, a list of
 * connection types with a selected index, and an IP address and port. Choosing an info type other
 * than "Отключен" while that channel's connection index is still 0 moves the index to 2, so the
 * two properties are coupled through the setter.
 */
using System.Collections.ObjectModel;
using System.Windows;


namespace Fiber.Model
{
    public class OtherItem: INPC
    {
        int rs485TypeInd;
        public int Rs485TypeInd
        {
            get { return rs485TypeInd; }
            set { rs485TypeInd = value; OnPropertyChanged("Rs485TypeInd"); }
        }

        /// <summary>
        /// Starts collapsed, so the RS-485 controls stay hidden until something sets this to
        /// Visible.
        /// </summary>
        Visibility showRS485 = Visibility.Collapsed;
        public Visibility ShowRS485
        {
            get { return showRS485; }
            set { showRS485 = value; OnPropertyChanged("ShowRS485"); }
        }

        ObservableCollection<string> typeRs485Items;
        public ObservableCollection<string> TypeRs485Items
        {
            get { return typeRs485Items; }
            set { typeRs485Items = value; OnPropertyChanged("TypeRs485Items"); }
        }

        ObservableCollection<string> infType1Items;
        public ObservableCollection<string> InfType1Items
        {
            get { return infType1Items; }
            set { infType1Items = value; OnPropertyChanged("InfType1Items"); }
        }
        string infType1Item;
        public string InfType1Item
        {
            get { return infType1Item; }
            set 
            {
                // The equality check stops a repeated set of the same text from re-running both
                // the notification and the connection-type adjustment.
                if (infType1Item != value) 
                {
                    infType1Item = value; 
                    OnPropertyChanged("InfType1Item");
                    // Only index 0 is overwritten. With index 0, choosing any other entry sets it
                    // to 2 through the property, which raises ConnectType1Ind; an index already at
                    // 1 or 3 is kept. Choosing "Отключен" never changes the index.
                    if (value != "Отключен" && ConnectType1Ind == 0)
                    {
                        ConnectType1Ind = 2;
                    }
                }
            }
        }

        ObservableCollection<string> connectType1Items;
        public ObservableCollection<string> ConnectType1Items
        {
            get { return connectType1Items; }
            set { connectType1Items = value; OnPropertyChanged("ConnectType1Items"); }
        }

        int connectType1Ind;
        public int ConnectType1Ind
        {
            get { return connectType1Ind; }
            set
            {
                connectType1Ind = value;
                OnPropertyChanged("ConnectType1Ind");
            }
        }


        ObservableCollection<string> infType2Items;
        public ObservableCollection<string> InfType2Items
        {
            get { return infType2Items; }
            set { infType2Items = value; OnPropertyChanged("InfType2Items"); }
        }
        string infType2Item;
        public string InfType2Item
        {
            get { return infType2Item; }
            set 
            { 
                if (infType2Item != value) 
                { 
                    infType2Item = value; 
                    OnPropertyChanged("InfType2Item");
                    // Same rule for the second channel: index 0 becomes 2 when an entry other than
                    // "Отключен" is chosen.
                    if (value != "Отключен" && ConnectType2Ind == 0)   
                    { 
                        ConnectType2Ind = 2;
                    }
                }
            }
        }


        ObservableCollection<string> connectType2Items;
        public ObservableCollection<string> ConnectType2Items
        {
            get { return connectType2Items; }
            set { connectType2Items = value; OnPropertyChanged("ConnectType2Items"); }
        }

        int connectType2Ind;
        public int ConnectType2Ind
        {
            get { return connectType2Ind; }
            set
            {
                connectType2Ind = value;
                OnPropertyChanged("ConnectType2Ind");
            }
        }

        /// <summary>
        /// Starts as an empty string rather than null, so bound text boxes and string operations
        /// see a value from the start.
        /// </summary>
        string ip1 = "";
        public string IP1
        {
            get { return ip1; }
            set { ip1 = value; OnPropertyChanged("IP1"); }
        }

        int port1;
        public int Port1
        {
            get { return port1; }
            set { port1 = value; OnPropertyChanged("Port1"); }
        }

        string ip2 = "";
        public string IP2
        {
            get { return ip2; }
            set { ip2 = value; OnPropertyChanged("IP2"); }
        }

        int port2;
        public int Port2
        {
            get { return port2; }
            set { port2 = value; OnPropertyChanged("Port2"); }
        }

        /// <summary>
        /// Decimal lets fractional values such as 5.5 be stored exactly.
        /// </summary>
        decimal timeZone;
        public decimal TimeZone
        {
            get { return timeZone; }
            set { timeZone = value; OnPropertyChanged("TimeZone"); }
        }
        bool summerTime;
        public bool SummerTime
        {
            get { return summerTime; }
            set { summerTime = value; OnPropertyChanged("SummerTime"); }
        }
        public sbyte SummerTimeBit
        {
            get
            {
                return (sbyte)1;
            }
        }
    }
}
