/*
 * Holds the bound state of zones, their links to loops or sensors, and virtual partitions. A
 * ZoneItem owns a ZoneLoopCollection of ZoneLoopItem links. Assigning NumActiveLoops renumbers the
 * active links and refreshes the count, the caption and the two flags built on it. Each
 * ZoneLoopItem turns its loop number and channel into display text, a channel letter, and a
 * "local_sens" or "wrls_sens" key of the shape ShItem and WrlsSensItem produce. VirtualPartItem
 * groups two VirtualItem lists, each item carrying a RealIndex.
 */
using System;
using System.Collections.ObjectModel;
using Fiber.Service;

namespace Fiber.Model
{
    public class ZoneItem : ListedItem
    {
        private int zonePartIndex;
        public int ZonePartIndex
        {
            get
            {
                return zonePartIndex;
            }
            set
            {
                zonePartIndex = value;
                OnPropertyChanged("ZonePartIndex");
            }
        }
        private int zoneIndexInPart;
        public int ZoneIndexInPart
        {
            get
            {
                return zoneIndexInPart;
            }
            set
            {
                zoneIndexInPart = value;
                OnPropertyChanged("ZoneIndexInPart");
            }
        }
        private ItemObservableCollection<ZoneLoopItem> zoneLoopCollection;
        public ItemObservableCollection<ZoneLoopItem> ZoneLoopCollection
        {
            get
            {
                return zoneLoopCollection;
            }
            set
            {
                zoneLoopCollection = value;
                OnPropertyChanged("ZoneLoopCollection");
            }
        }

        private string description = "";
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
                OnPropertyChanged("Description");
            }
        }
        /// <summary>
        /// The public name TypeOn is backed by the field typeOnSh and starts at 1.
        /// </summary>
        private Int32 typeOnSh = 1;
        public int TypeOn
        {
            get
            {
                return typeOnSh;
            }
            set
            {
                typeOnSh = value;
                OnPropertyChanged("TypeOn");
            }
        }
        private int numActiveLoopsCtr;       // Количество активных шлейфов
        /// <summary>
        /// The getter only formats the last count. The count is recomputed only when this property
        /// is assigned, and the assigned value is ignored, so callers assign any value after
        /// changing Active flags. ZoneLoopCollection must be set by then, since the setter walks
        /// it.
        /// </summary>
        public string NumActiveLoops
        {
            get
            {
                return "Прикрепленные шлейфы/датчики (" + numActiveLoopsCtr.ToString() + ")";
            }
            set
            {
                numActiveLoopsCtr = 0;
                byte loopSetPP = 1;
                // Active links get LoopNumPP 1, 2 and so on in collection order, and inactive ones
                // keep their old number; flags on, off, on give 1, unchanged, 2 and a count of 2.
                foreach(ZoneLoopItem item in ZoneLoopCollection)
                {
                    if(!item.Active)
                        continue;
                    item.LoopNumPP =  loopSetPP;
                    loopSetPP++;
                    numActiveLoopsCtr++;
                }
                // ShowLinkRemoveBut depends on the same count, so it is reported here as well and
                // refreshed by this call.
                OnPropertyChanged("NumActiveLoops");
                OnPropertyChanged("DontHasActiveLoops");
                OnPropertyChanged("ShowLinkRemoveBut");
            }
        }
        /// <summary>
        /// Hidden rather than Collapsed, so the button keeps its layout space while it is not
        /// shown.
        /// </summary>
        public System.Windows.Visibility ShowLinkRemoveBut
        {
            get
            {
                if(numActiveLoopsCtr > 0)
                    return System.Windows.Visibility.Visible;
                else
                    return System.Windows.Visibility.Hidden;
            }
        }


        public Boolean DontHasActiveLoops
        {
            get
            {
                return numActiveLoopsCtr == 0;
            }
        }
        private ZoneLoopItem selectedZoneLoop;
        public ZoneLoopItem SelectedZoneLoop
        {
            get
            {
                return selectedZoneLoop;
            }
            set
            {
                selectedZoneLoop = value;
                OnPropertyChanged("SelectedZoneLoop");
            }
        }
        private ObservableCollection<string> zoneTypeItems;
        public ObservableCollection<string> ZoneTypeItems
        {
            get
            {
                return zoneTypeItems;
            }
            set
            {
                zoneTypeItems = value;
                OnPropertyChanged("ZoneTypeItems");
            }
        }
        private int zoneTypeInd;
        public int ZoneTypeInd
        {
            get
            {
                return zoneTypeInd;
            }
            set
            {
                zoneTypeInd = value;
                OnPropertyChanged("ZoneTypeInd");
            }
        }

        private ObservableCollection<string> zonePreTypeItems;
        public ObservableCollection<string> ZonePreTypeItems
        {
            get
            {
                return zonePreTypeItems;
            }
            set
            {
                zonePreTypeItems = value;
                OnPropertyChanged("ZonePreTypeItems");
            }
        }
        private int zonePreTypeInd;
        public int ZonePreTypeInd
        {
            get
            {
                return zonePreTypeInd;
            }
            set
            {
                zonePreTypeInd = value;
                OnPropertyChanged("ZonePreTypeInd");
            }
        }
        private ZoneStateItem state;
        public ZoneStateItem State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
                OnPropertyChanged("State");
            }
        }
    }

    /// <summary>
    /// RealIndex is only stored and notified; the type adds nothing else to ListedItem.
    /// </summary>
    public class VirtualItem : ListedItem
    {
        private int realIndex;
        public int RealIndex
        {
            get
            {
                return realIndex;
            }
            set
            {
                realIndex = value;
                OnPropertyChanged("RealIndex");
            }
        }
    }

    public class ZoneLoopItem : ListedItem
    {
        private ObservableCollection<string> zoneTypeLoopItems;
        public ObservableCollection<string> ZoneTypeLoopItems
        {
            get
            {
                return zoneTypeLoopItems;
            }
            set
            {
                zoneTypeLoopItems = value;
                OnPropertyChanged("ZoneTypeLoopItems");
            }
        }
        private string zoneTypeLoopItem;
        public string ZoneTypeLoopItem
        {
            get
            {
                return zoneTypeLoopItem;
            }
            set
            {
                // Notifies only when the text actually changes. The value also drives
                // ZoneNumLoopItem ("Отключен" hides the number) and KeyString ("Беспр" picks the
                // wireless key), yet neither of those names is raised here.
                if(zoneTypeLoopItem != value)
                {
                    zoneTypeLoopItem = value;
                    OnPropertyChanged("ZoneTypeLoopItem");
                }
            }
        }
        private int currentZoneInd;
        public int CurrentZoneInd
        {
            get
            {
                return currentZoneInd;
            }
            set
            {
                currentZoneInd = value;
                OnPropertyChanged("CurrentZoneInd");
            }
        }
        private ObservableCollection<string> zoneNumLoopItems;
        public ObservableCollection<string> ZoneNumLoopItems
        {
            get
            {
                return zoneNumLoopItems;
            }
            set
            {
                zoneNumLoopItems = value;
                OnPropertyChanged("ZoneNumLoopItems");
            }
        }
        private byte loopNum;
        private byte loopChan;
        /// <summary>
        /// The getter shows "" for a link typed "Отключен". Otherwise it shows the loop number,
        /// plus ", канал " and a letter when numChanals is above 1, so loop 5 on channel 1 gives
        /// "5, канал B".
        /// </summary>
        public string ZoneNumLoopItem
        {
            get
            {
                if(zoneTypeLoopItem == "Отключен")
                    return "";
                string Text = LoopNum.ToString();
                if(numChanals > 1)
                {
                    Char Letter = 'A';
                    Letter = (char)(Letter + loopChan);
                    Text = Text + ", канал " + Letter.ToString();
                }
                return Text;
            }
            set
            {
                // Parses text in the form the getter produces. For "5, канал B" the comma is at
                // index 1, so "5" becomes loopNum. Skipping the comma and the seven characters of
                // " канал " lands on 'B', whose code minus 65 ('A') gives channel 1. Null or text
                // without a comma changes nothing, but the notification is still raised.
                if(value != null)
                {
                    int tmpInd = value.IndexOf(',');
                    String tmp = value;
                    if(tmpInd != -1)
                    {
                        tmp = tmp.Substring(0, tmpInd);
                        // Int32.Parse throws on non-numeric text before the comma. Both fields are
                        // written directly, so this setter raises no LoopNum or LoopChan
                        // notification.
                        loopNum = (byte)Int32.Parse(tmp);
                        tmp = value.Substring(tmpInd + 8);
                        loopChan = (byte)((byte)tmp[0] - 65);
                    }
                }
                OnPropertyChanged("ZoneNumLoopItem");
            }
        }
        /// <summary>
        /// Starts at 1 and is renumbered by ZoneItem's NumActiveLoops setter while the link is
        /// active.
        /// </summary>
        private int loopNumPP = 1;
        public int LoopNumPP
        {
            get
            {
                return loopNumPP;
            }
            set
            {
                loopNumPP = value;
                OnPropertyChanged("LoopNumPP");
            }
        }
        public byte LoopNum
        {
            get
            {
                return loopNum;
            }
            set
            {
                loopNum = value;
                OnPropertyChanged("LoopNum");
            }
        }
        public byte LoopChan
        {
            get
            {
                return loopChan;
            }
            set
            {
                loopChan = value;
                OnPropertyChanged("LoopChan");
            }
        }



        private byte numChanals;
        public byte NumChanals
        {
            get
            {
                return numChanals;
            }
            set
            {
                numChanals = value;
                OnPropertyChanged("NumChanals");
            }
        }

        /// <summary>
        /// Returns "" for an inactive link. Otherwise it picks "wrls_sens" when the type text
        /// contains "Беспр" and "local_sens" for any other text, then appends LoopNum and LoopChan.
        /// A local link to loop 3, channel 0 gives "local_sens3_chan0", the string
        /// ShItem.GetKeyString returns for TitleInd "3". The type text must be set for active
        /// links, because Contains is called on it.
        /// </summary>
        public string KeyString
        {
            get
            {
                if(!Active)
                    return "";
                else
                    if(zoneTypeLoopItem.Contains("Беспр"))    // Не локальный
                        return "wrls_sens" + LoopNum.ToString() + "_chan" + LoopChan.ToString();
                    else
                        return "local_sens" + LoopNum.ToString() + "_chan" + LoopChan.ToString();
            }
        }
        private string sensModel = "";
        public string SensModel
        {
            get
            {
                return sensModel;
            }
            set
            {
                sensModel = value;
                OnPropertyChanged("SensModel");
            }

        }
        /// <summary>
        /// Only the channel letter, 'A' for loopChan 0, when the link has more than one channel;
        /// otherwise "".
        /// </summary>
        public String ChanName
        {
            get
            {
                if(numChanals > 1)
                {
                    Char Letter = 'A';
                    Letter = (char)(Letter + loopChan);
                    return Letter.ToString();
                }
                else
                    return "";
            }
        }


    }
    /// <summary>
    /// Derives from INPC rather than ListedItem, so it declares its own TitleInd. TextColor starts
    /// as the DarkRed brush from System.Windows.Media.Brushes.
    /// </summary>
    public class VirtualPartItem : INPC
    {
        private string title;
        public string TitleInd
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
                OnPropertyChanged("TitleInd");
            }
        }
        private System.Windows.Media.SolidColorBrush textColor = System.Windows.Media.Brushes.DarkRed;
        public System.Windows.Media.SolidColorBrush TextColor
        {
            get
            {
                return textColor;
            }
            set
            {
                textColor = value;
                OnPropertyChanged("TextColor");
            }
        }

        private string partAvailable;
        public string PartAvailable
        {
            get
            {
                return partAvailable;
            }
            set
            {
                partAvailable = value;
                OnPropertyChanged("PartAvailable");
            }
        }

        /// <summary>
        /// Zones and outputs are kept in two separate VirtualItem lists, each with its own current
        /// item; replacing a list does not reset the matching current item.
        /// </summary>
        private ItemObservableCollection<VirtualItem> virtualZoneCollection;
        public ItemObservableCollection<VirtualItem> VirtualZoneCollection
        {
            get
            {
                return virtualZoneCollection;
            }
            set
            {
                virtualZoneCollection = value;
                OnPropertyChanged("VirtualZoneCollection");
            }
        }
        private VirtualItem currentVirtualZone;
        public VirtualItem CurrentVirtualZone
        {
            get
            {
                return currentVirtualZone;
            }
            set
            {
                currentVirtualZone = value;
                OnPropertyChanged("CurrentVirtualZone");
            }
        }

        private ItemObservableCollection<VirtualItem> virtualOutCollection;
        public ItemObservableCollection<VirtualItem> VirtualOutCollection
        {
            get
            {
                return virtualOutCollection;
            }
            set
            {
                virtualOutCollection = value;
                OnPropertyChanged("VirtualOutCollection");
            }
        }
        private VirtualItem currentVirtualOut;
        public VirtualItem CurrentVirtualOut
        {
            get
            {
                return currentVirtualOut;
            }
            set
            {
                currentVirtualOut = value;
                OnPropertyChanged("CurrentVirtualOut");
            }
        }



    }
}
