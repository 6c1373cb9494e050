/*
 * Bindable state for wireless sensors: the chosen wireless system index, the sensor list and the
 * selected sensor, a helper list of retranslators, and the receiver whose retranslators are shown.
 * Derived properties read this state. ManufactInd decides which command groups are visible,
 * SelectedWrlsSens decides the delete button and the retranslator text, and SelectedReceiver
 * decides the retranslator filter. The setters of these inputs raise the notifications of the
 * derived properties so bound views read them again.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using Fiber.ModelRaw;
using Fiber.Service;

namespace Fiber.Model
{
    public class Wrls : INPC
    {
        // собственно флаг создания элементов
        public bool WrlsIsCreated 
        { 
            get => wrlsIsCreated;
            set {wrlsIsCreated = value; OnPropertyChanged("WrlsIsCreated"); }
        }
        private bool wrlsIsCreated = true;
        public int SelectedReceiver
        {
            get => selectedReceiver;
            set { selectedReceiver = value; OnPropertyChanged("SelectedReceiver"); }
        }
        /// <summary>
        /// The retranslator filter compares each item's RecNumber with this value, which starts at
        /// 1.
        /// </summary>
        private int selectedReceiver = 1;// выбранный приемник
        public ObservableCollection<string> ManufactItems // список изготовителей
        {
            get => manufactItems;
            set
            {
                manufactItems = value;
                OnPropertyChanged("ManufactItems");
            }
        }
        private ObservableCollection<string> manufactItems;
        public int ManufactTabInd // видимая таблица
        {
            get => manufactTabInd;
            set
            {
                manufactTabInd = value;
                OnPropertyChanged("ManufactTabInd");
            }
        }
        private int manufactTabInd = 0;
        public int ManufactInd // выбранная таблица
        {
            get => manufactInd;
            set
            {
                // Notifies only on a real change, and then also raises the two visibility
                // properties computed from manufactInd.
                if (manufactInd != value)
                {
                    manufactInd = value;
                    OnPropertyChanged("ManufactInd");
                    OnPropertyChanged("ShowWrlsSensCommands");
                    OnPropertyChanged("ShowLadogaCommands");
                }
            }
        }
        private int manufactInd = 0;
        public WrlsMaster Master // мастер-модель 
        {
            get => master;
            set { master = value; OnPropertyChanged("Master"); }
        }
        private WrlsMaster master;
        public WrlsSensItem NoSensor // вспомогательный датчик - нет
        {
            get => noSensor;
            set {noSensor = value;}
        }
        private WrlsSensItem noSensor;
        public ItemObservableCollection<WrlsSensItem> WrlsSensCollection // список всех беспров датчиков
        {
            get => wrlsSensCollection;
            set { wrlsSensCollection = value; OnPropertyChanged("WrlsSensCollection"); }
        }
        private ItemObservableCollection<WrlsSensItem> wrlsSensCollection;
        public string DisplayCurRetranslator // отображаемый ретранслятор
        {
            get
            {
                // The value that is read is always computed from the selected sensor by
                // GetDisplayCurRetranslator.
                return GetDisplayCurRetranslator();
            }
            set
            {
                displayCurRetranslator = value;
                OnPropertyChanged("DisplayCurRetranslator");
            }
        }
        public string GetDisplayCurRetranslator()
        {
            // Returns "" when the list or the selection is missing, and "Нет" when the sensor has
            // no relay (SensRelay <= 0) or no sensor has that ID. Otherwise it returns the first
            // match's TitleInd and SensType joined by a space: SensRelay 5 matching a sensor with
            // ID 5 and TitleInd "3" gives "3 " followed by that sensor's type.
            int i;
            if (WrlsSensCollection == null) return "";
            if (SelectedWrlsSens == null) return "";
            if (SelectedWrlsSens.SensRelay <= 0) return "Нет";
            i = SelectedWrlsSens.SensRelay;
            for (int j = 0; j < WrlsSensCollection.Count; j++)
            {
                if (WrlsSensCollection[j].ID == i)
                {
                    return WrlsSensCollection[j].TitleInd + " " + WrlsSensCollection[j].SensType;
                }
            }
            return "Нет";
        }
        private string displayCurRetranslator;
        public ItemObservableCollection<WrlsSensItem> RetranslatorCollection // вспомогательный - список ретрансляторов
        {
            get => retranslatorCollection;
            set { retranslatorCollection = value; OnPropertyChanged("RetranslatorCollection"); }
        }
        public ICollectionView RetranslatorsOfSelectedReceiver // отбор ретрансляторов по выбранному приемнику
        {
            get
            {
                // GetDefaultView returns the same view for the same collection, so this property
                // and RetranslatorsOfSelectedReceiverOnlyV share one view, and each read replaces
                // the filter with its own.
                ICollectionView itemsView = CollectionViewSource.GetDefaultView(retranslatorCollection);
                itemsView.Filter = p => Filter((WrlsSensItem)p);
                return itemsView;
            }
        }
        public ICollectionView RetranslatorsOfSelectedReceiverOnlyV // отбор ретрансляторов по выбранному приемнику, только действующие записи
        {
            get
            {
                ICollectionView itemsView = CollectionViewSource.GetDefaultView(retranslatorCollection);
                itemsView.Filter = p => Filter((WrlsSensItem)p, true);
                return itemsView;
            }
        }
        private bool Filter(WrlsSensItem Item, bool onlyValid = false)
        {
            // && binds tighter than ||. A retranslator passes if its RecNumber equals
            // SelectedReceiver, or, when onlyValid is false, if its Description is "Не
            // используется". With receiver 1, an unused record of receiver 2 passes only the first
            // view.
            return Item.RecNumber == SelectedReceiver || !onlyValid && Item.Description == "Не используется";
        }
        private ItemObservableCollection<WrlsSensItem> retranslatorCollection;
        public WrlsSensItem SelectedWrlsSens
        {
            get { return selectedWrlsSens; }
            set
            {
                // Also raises WrlsSensDelButEnabled and DisplayCurRetranslator, because both are
                // computed from the selection.
                selectedWrlsSens = value;
                OnPropertyChanged("SelectedWrlsSens");
                OnPropertyChanged("WrlsSensDelButEnabled");
                OnPropertyChanged("DisplayCurRetranslator");
            }
        }
        private WrlsSensItem selectedWrlsSens;
        public bool WrlsSensDelButEnabled
        {
            get { return (SelectedWrlsSens != null); }
        }
        public Visibility ShowWrlsSensCommands
        {
            get
            {
                // Commands are hidden only when no wireless system is used; any other index,
                // including values outside the enum, shows them.
                switch ((WirelessType)manufactInd)
                {
                    case WirelessType.None:
                        // Hidden keeps the layout space of the commands, while ShowLadogaCommands
                        // uses Collapsed, which frees it.
                        return Visibility.Hidden;
                    default:
                        return Visibility.Visible;
                }
            }
        }
        /// <summary>
        /// The sensor indication and state and the station version send CommandLadogaRK codes,
        /// which mean other commands to Astra-M.
        /// </summary>
        public Visibility ShowLadogaCommands
        {
            get
            {
                // The cast compares the raw index with the two Ladoga values; any other index,
                // None included, collapses the commands.
                bool ladoga = (WirelessType)manufactInd == WirelessType.LadogaRK || (WirelessType)manufactInd == WirelessType.LadogaRKI;
                return ladoga ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
