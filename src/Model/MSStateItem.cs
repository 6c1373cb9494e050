/*
 * Two bindable view models for a device's state display. MSStateGridItem is one grid row of text
 * fields, with a brush per column that starts out black. MSStateItem extends the listed entry with
 * signal level, status and interface fields, and holds grid rows in IFItems. Its level text and
 * level colour are computed on each read from the stored sbyte, so only Level needs to be set.
 */
using System.Collections.ObjectModel;
using System.Windows.Media;


namespace Fiber.Model
{
    public class MSStateGridItem : INPC
    {
        string t;
        public string Title
        {
            get { return t; }
            set { t = value; OnPropertyChanged("Title"); }
        }
        string typeIF;
        public string TypeIF
        {
            get { return typeIF; }
            set { typeIF = value; OnPropertyChanged("TypeIF"); }
        }
        string typeConnect;
        public string TypeConnect
        {
            get { return typeConnect; }
            set { typeConnect = value; OnPropertyChanged("TypeConnect"); }
        }
        string stateIF;
        public string StateIF
        {
            get { return stateIF; }
            set { stateIF = value; OnPropertyChanged("StateIF"); }
        }

        /// <summary>
        /// Each brush starts as black, so a row shows readable text before any colour is assigned.
        /// </summary>
        SolidColorBrush textColor = Brushes.Black;
        public SolidColorBrush TextColor
        {
            get { return textColor; }
            set { textColor = value; OnPropertyChanged("TextColor"); }
        }
        SolidColorBrush connTextColor = Brushes.Black;
        public SolidColorBrush ConnTextColor
        {
            get { return connTextColor; }
            set { connTextColor = value; OnPropertyChanged("ConnTextColor"); }
        }
        SolidColorBrush сhanTextColor = Brushes.Black;
        public SolidColorBrush ChanTextColor
        {
            get { return сhanTextColor; }
            set { сhanTextColor = value; OnPropertyChanged("ChanTextColor"); }
        }
        SolidColorBrush numTextColor = Brushes.Black;
        public SolidColorBrush NumTextColor
        {
            get { return numTextColor; }
            set { numTextColor = value; OnPropertyChanged("NumTextColor"); }
        }
    }

    public class MSStateItem : ListedItem
    {
        /// <summary>
        /// Typed as object, so any view or model can be attached as the workspace for this entry.
        /// </summary>
        object msStateWorkspace;
        public object MSStateWorkspace
        {
            get { return msStateWorkspace; }
            set { msStateWorkspace = value; OnPropertyChanged("MSStateWorkspace"); }
        }

        string status;
        public string Status
        {
            get { return status; }
            set { status = value; OnPropertyChanged("Status"); }
        }

        sbyte level;
        public sbyte Level
        {
            get { return level; }
            // The computed LevelColor and LevelString have no setters of their own, so this setter
            // raises their change notifications and bound views re-read them.
            set { level = value; OnPropertyChanged("Level"); OnPropertyChanged("LevelColor");OnPropertyChanged("LevelString"); }
        }

        /// <summary>
        /// Bands on the sbyte value: below -115 and above -52 give an empty string; -115 to -96 is
        /// weak, -95 to -80 medium, -79 to -65 good and -64 to -52 excellent. For example, -70
        /// yields "-70 дБм, хороший уровень".
        /// </summary>
        public string LevelStringDBM
        {
            get
            {
                string ret = level.ToString() + " дБм, ";
                if (level < -95)
                {
                    if (level < -115)
                        ret = "";
                    else
                        ret += "слабый уровень";
                }
                else
                {
                    if (level > -65)
                    {
                        if (level > -52) ret = ""; else ret += "отличный уровень";
                    }
                    else
                    {
                        if (level > -80) ret += "хороший уровень"; else ret += "средний уровень";
                    }
                }
                return ret;
            }
        }

        public string LevelString
        {
            get
            {
                // Maps -115 to 0 percent and -52 to 100 percent over a 63-step span, rounded with
                // F0. For example, -70 gives (45*100)/63 = 71.4, shown as "71%, хороший уровень".
                // The band words follow the same thresholds as LevelStringDBM.
                string ret = (((level + 115d) * 100d) / 63d).ToString("F0") + "%, ";
                
                if (level < -95)
                {
                    if (level < -115)
                        ret = "";
                    else
                        ret += "слабый уровень";
                }
                else
                {
                    if (level > -65)
                    {
                        if (level > -52) ret = ""; else ret += "отличный уровень";
                    }
                    else
                    {
                        if (level > -80) ret += "хороший уровень"; else ret += "средний уровень";
                    }
                }

                return ret;
            }
        }

        /// <summary>
        /// Uses the same thresholds but has no empty case. Anything below -95 is translucent red,
        /// -95 to -80 is yellow, -79 to -65 is partly transparent green and above -65 is nearly
        /// opaque green, so out-of-range levels still get a colour.
        /// </summary>
        public Color LevelColor
        {
            get
            {
                Color ret;
                if (level < -95)
                {
                    ret = Color.FromArgb(0x82, 0xff, 00, 00);
                }
                else
                {
                    if (level > -65)
                    {
                        ret = Color.FromArgb(0xfa, 0, 0xff, 0);
                    }
                    else
                    {
                        if (level > -80) ret = Color.FromArgb(0xa2, 0, 0xff, 0); else ret = Colors.Yellow;
                    }
                }
                return ret;
            }
        }

        string ber;
        public string BER
        {
            get { return ber; }
            set { ber = value; OnPropertyChanged("BER"); }
        }

        string sim;
        public string Sim
        {
            get { return sim; }
            set { sim = value; OnPropertyChanged("Sim"); }
        }

        string servIndex;
        public string ServIndex
        {
            get { return servIndex; }
            set { servIndex = value; OnPropertyChanged("ServIndex"); }
        }

        /// <summary>
        /// These interface fields repeat those on MSStateGridItem but have separate storage, so
        /// setting one here changes no grid row.
        /// </summary>
        string typeIF;
        public string TypeIF
        {
            get { return typeIF; }
            set { typeIF = value; OnPropertyChanged("TypeIF"); }
        }

        string typeConnect;
        public string TypeConnect
        {
            get { return typeConnect; }
            set { typeConnect = value; OnPropertyChanged("TypeConnect"); }
        }

        string stateIF;
        public string StateIF
        {
            get { return stateIF; }
            set { stateIF = value; OnPropertyChanged("StateIF"); }
        }

        string protocol;
        public string Protocol
        {
            get { return protocol; }
            set { protocol = value; OnPropertyChanged("Protocol"); }
        }

        string indexIF;
        public string IndexIF
        {
            get { return indexIF; }
            set { indexIF = value; OnPropertyChanged("IndexIF"); }
        }

        bool refresh;
        public bool Refresh
        {
            get { return refresh; }
            set { refresh = value; OnPropertyChanged("Refresh"); }
        }

        /// <summary>
        /// Rows for the per-interface grid. Replacing the whole collection raises IFItems, while
        /// additions inside it are reported by the ObservableCollection itself.
        /// </summary>
        private ObservableCollection<MSStateGridItem> ifItems;
        public ObservableCollection<MSStateGridItem> IFItems
        {
            get { return ifItems; }
            set { ifItems = value; OnPropertyChanged("IFItems"); }
        }
    }
}
