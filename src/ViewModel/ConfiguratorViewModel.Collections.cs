/*
 * Holds the configurator's bindable state: item collections, collection views, the current
 * selection of each kind, and frame properties for status, progress and the busy overlay. Each
 * setter stores its backing field and raises OnPropertyChanged. Several selection setters do more
 * work: a zone selection rebuilds its filtered loop view, a virtual partition selection selects
 * the matching real zone and output, and a block selection initialises that block's control.
 * ViewModelEventSubscribe attaches handlers to the model objects and collections, and must run
 * only after those objects are assigned. Most handlers pass a block kind and an item title index
 * to spy.TurnOnBlockItem, skipping property names that only track a UI selection.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using Fiber.Model;
using Fiber.Service;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using Fiber.View;
using System.Windows.Controls;
using Fiber.Properties;

namespace Fiber.ViewModel
{
    public partial class ConfiguratorViewModel : INPC
    {
        /// <summary>
        /// Like most properties below, this stores the backing field and raises OnPropertyChanged
        /// with a literal name; a binding is told of the change only when that string matches the
        /// name it binds to.
        /// </summary>
        public ICollectionView PultCollectionView
        {
            get { return pultCollectionView; }
            set { pultCollectionView = value; OnPropertyChanged("PultCollectionView"); }
        }

        public ICollectionView ShCollectionView
        {
            get { return shCollectionView; }
            set { shCollectionView = value; OnPropertyChanged("ShCollectionView"); }
        }

        public ICollectionView IOExtendersCollectionView
        {
            get { return ioExtendersCollectionView; }
            set { ioExtendersCollectionView = value; OnPropertyChanged("IOExtendersCollectionView"); }
        }

        public ModItem SelectedIOMod
        {
            get { return selectedIOMod; }
            set
            {
                selectedIOMod = value;
                OnPropertyChanged("SelectedIOMod");
            }
        }

        public ModItem SelectedMainMod
        {
            get { return selectedMainMod; }
            set
            {
                selectedMainMod = value;
                OnPropertyChanged("SelectedMainMod");
            }
        }

        public ItemObservableCollection<OutItem> OutCollection
        {
            get { return outCollection; }
            set { outCollection = value; OnPropertyChanged("OutCollection"); }
        }

        public OutItem SelectedOut
        {
            get { return selectedOut; }
            set
            {
                selectedOut = value;
                OnPropertyChanged("SelectedOut");
                OnPropertyChanged("OutIsSelected");
            }
        }

        /// <summary>
        /// True only when there is a current virtual partition that has a current virtual output.
        /// It does not read SelectedOut; the SelectedOut setter raises its notification so bindings
        /// re-read it.
        /// </summary>
        public bool OutIsSelected { get { if (CurrentVirtualPart != null && CurrentVirtualPart.CurrentVirtualOut != null) return true; else return false; } }

        public ItemObservableCollection<MSItem> MSCollection
        {
            get { return msCollection; }
            set { msCollection = value; OnPropertyChanged("MSCollection"); }
        }

        public MSItem SelectedMS
        {
            get { return selectedMS; }
            set { selectedMS = value; OnPropertyChanged("SelectedMS"); }
        }

        /// <summary>
        /// Visible only when an MS is selected, a WiFi item exists with UseWiFi off, and the
        /// selected MS's first interface has the type text "Wi-Fi". Each missing object, or UseWiFi
        /// being on, gives Hidden. The checks run in order, so later ones never dereference a null
        /// checked earlier.
        /// </summary>
        public Visibility IsCurChanEnabled
        {
            get
            {
                if (selectedMS == null) return Visibility.Hidden;
                else if (wifi == null) return Visibility.Hidden;
                else if (wifi.UseWiFi) return Visibility.Hidden;
                else if (selectedMS.SelectedInterfaceFirstMS == null) return Visibility.Hidden;
                else if (selectedMS.SelectedInterfaceFirstMS.IfMSTypeItem == "Wi-Fi") return Visibility.Visible;
                else return Visibility.Hidden;
            }
            // The assigned value is ignored; assigning anything only raises the notification so
            // bindings recompute the getter above.
            set { OnPropertyChanged("IsCurChanEnabled"); }
        }

        public ItemObservableCollection<PartItem> PartCollection
        {
            get { return partCollection; }
            set { partCollection = value; OnPropertyChanged("PartCollection"); }
        }

        /// <summary>
        /// Collection-view predicate that keeps only partitions whose Active flag is set. The item
        /// is cast with as, so the view must hold PartItem objects.
        /// </summary>
        public bool ActivePartitionsFilter(object item)
        {
            PartItem pt = item as PartItem;
            return pt.Active;
        }

        public ICollectionView ActivePartitions
        {
            get { return activePartitions; }
            set { activePartitions = value; OnPropertyChanged("ActivePartitions"); }
        }

        public ICollectionView PartCollectionView
        {
            get { return partCollectionView; }
            set { partCollectionView = value; OnPropertyChanged("PartCollectionView"); }
        }

        /// <summary>
        /// Switching partitions first clears State.Refresh on the part being left, while the old
        /// reference is still held. It then stores the new part and rebuilds the type-on and impact
        /// grids. The field is assigned before the two repack calls, so they see the new part.
        /// Setting null skips the repacks but still raises the notification.
        /// </summary>
        public PartItem SelectedPart
        {
            get { return selectedPart; }
            set
            {
                if (selectedPart != null)
                {
                    selectedPart.State.Refresh = false;
                }
                selectedPart = value;
                if (selectedPart != null)
                {
                    TypeOnDataGridRepack();
                    ImpactDataGridRepack();
                }
                OnPropertyChanged("SelectedPart");
            }
        }

        /// <summary>
        /// Converts the 1-based TitleInd text of the selected part to a 0-based index, so "3" gives
        /// 2. Returns -1 when no part is selected or TitleInd does not parse as an integer. There
        /// is no change notification, so bindings must be refreshed through SelectedPart.
        /// </summary>
        public int SelectedPartId
        {
            get
            {
                int ind = -1;
                if (SelectedPart != null)
                {
                    int p;
                    if (int.TryParse(SelectedPart.TitleInd, out p))
                    {
                        ind = p - 1;
                    }
                }
                return ind;
            }
        }

        public ItemObservableCollection<UserItem> UserCollection
        {
            get { return userCollection; }
            set { userCollection = value; OnPropertyChanged("UserCollection"); }
        }

        /// <summary>
        /// On each selection the handler is attached to the new user's PartTypeOnCollection.
        /// Removing before adding keeps the handler count at one when the same user is selected
        /// again. A null user, or one without that collection, is stored without subscribing.
        /// </summary>
        public UserItem SelectedUser
        {
            get { return selectedUser; }
            set
            {
                selectedUser = value;

                if (selectedUser != null && selectedUser.PartTypeOnCollection != null)
                {
                    selectedUser.PartTypeOnCollection.ItemPropertyChanged -= UserPartTypeOnCollection_ItemPropertyChanged;
                    selectedUser.PartTypeOnCollection.ItemPropertyChanged += UserPartTypeOnCollection_ItemPropertyChanged;
                }
                OnPropertyChanged("SelectedUser");
            }
        }

        public ItemObservableCollection<ZoneItem> ZoneCollection
        {
            get { return zoneCollection; }
            set { zoneCollection = value; OnPropertyChanged("ZoneCollection"); }
        }

        public ICollectionView LoopCollectionView
        {
            get { return loopCollectionView; }
            set { loopCollectionView = value; OnPropertyChanged("LoopCollectionView"); }
        }

        /// <summary>
        /// Clears State.Refresh on the zone being left, stores the new one and notifies. For a
        /// non-null zone it then replaces LoopCollectionView with the default view of the zone's
        /// loop collection, filtered to active loops. WPF returns the same default view for the
        /// same collection, so the filter applies to every binding that uses that default view. A
        /// null zone leaves the previous LoopCollectionView in place.
        /// </summary>
        public ZoneItem SelectedZone
        {
            get { return selectedZone; }
            set
            {
                if (selectedZone != null)
                {
                    selectedZone.State.Refresh = false;
                }
                selectedZone = value;
                OnPropertyChanged("SelectedZone");
                if (value != null)
                {
                    LoopCollectionView = CollectionViewSource.GetDefaultView(selectedZone.ZoneLoopCollection);
                    LoopCollectionView.Filter = new Predicate<object>(LoopCollectionFilter);
                }
            }
        }

        public ObservableCollection<string> ServersStore
        {
            get { return serversStore; }
            set { serversStore = value; OnPropertyChanged("ServersStore"); }
        }

        /// <summary>
        /// Keeps a most-recent-first list of server names capped at five. Null or empty names are
        /// ignored. A new name is inserted at the front, and a name already present stays where it
        /// is. Entries are then dropped from the end until at most five remain. Example: with five
        /// entries, adding "X" makes six, and the sixth is removed, leaving "X" first.
        /// </summary>
        public void AddServerToSettings(string serverName)
        {
            if (serverName == null) return;
            if (serverName.Length < 1) return;

            int is_exist = serversStore.IndexOf(serverName);
            if (is_exist == -1)
            {
                serversStore.Insert(0, serverName);
            }

            while (serversStore.Count > 5)
            {
                serversStore.RemoveAt(serversStore.Count - 1);
            }
        }

        /// <summary>
        /// Filter installed on LoopCollectionView by SelectedZone; keeps only loops whose Active
        /// flag is set. Items must be ZoneLoopItem.
        /// </summary>
        bool LoopCollectionFilter(object obj)
        {
            ZoneLoopItem item = obj as ZoneLoopItem;
            return item.Active;
        }

        /// <summary>
        /// Only this partial class can replace the collection; callers can still change its
        /// contents.
        /// </summary>
        public ItemObservableCollection<ZoneLoopItem> SensorsCollection
        {
            get { return sensorsCollection; }
            private set { sensorsCollection = value; OnPropertyChanged("SensorsCollection"); }
        }

        public int WrlsRelayToAdd
        {
            get { return wrlsRelayToAdd; }
            set { wrlsRelayToAdd = value; OnPropertyChanged("RelayToAdd"); }
        }

        public ItemObservableCollection<SortPartItem> SortPartCollection
        {
            get { return sortPartCollection; }
            set { sortPartCollection = value; OnPropertyChanged("SortPartCollection"); }
        }

        /// <summary>
        /// A non-null selection runs Filtration with the sort item's TitleInd after the
        /// notification. Setting null only notifies and calls nothing.
        /// </summary>
        public SortPartItem CurrentSortPart
        {
            get { return currentSortPart; }
            set
            {
                currentSortPart = value;
                OnPropertyChanged("CurrentSortPart");

                if (currentSortPart != null)
                {
                    Filtration(currentSortPart.TitleInd);
                }
            }
        }

        public ItemObservableCollection<VirtualPartItem> VirtualPartCollection
        {
            get { return virtualPartCollection; }
            set { virtualPartCollection = value; OnPropertyChanged("VirtualPartCollection"); }
        }

        /// <summary>
        /// Notifies CurrentVirtualPart and ZonaIsSelected, then maps the virtual zone and output to
        /// real ones. The RealIndex of each is used as an index into ZoneCollection and
        /// OutCollection, so it must be within range. The mapped items are assigned through the
        /// SelectedZone and SelectedOut setters, so the loop view is rebuilt and OutIsSelected is
        /// re-notified. When CurrentVirtualOut is null, OutIsSelected gets no notification from
        /// this setter.
        /// </summary>
        public VirtualPartItem CurrentVirtualPart
        {
            get { return currentVirtualPart; }
            set
            {
                currentVirtualPart = value;
                OnPropertyChanged("CurrentVirtualPart");
                OnPropertyChanged("ZonaIsSelected");

                if (currentVirtualPart != null)
                {
                    if (currentVirtualPart.CurrentVirtualZone != null) SelectedZone = ZoneCollection[currentVirtualPart.CurrentVirtualZone.RealIndex];
                    if (currentVirtualPart.CurrentVirtualOut != null) SelectedOut = OutCollection[currentVirtualPart.CurrentVirtualOut.RealIndex];
                }
            }
        }

        /// <summary>
        /// True only when there is a current virtual partition that has a current virtual zone. It
        /// is notified from the CurrentVirtualPart setter.
        /// </summary>
        public bool ZonaIsSelected { get { if (CurrentVirtualPart != null && CurrentVirtualPart.CurrentVirtualZone != null) return true; else return false; } }

        public ItemObservableCollection<PultItem> PultCollection
        {
            get { return pultCollection; }
            set { pultCollection = value; OnPropertyChanged("PultCollection"); }
        }

        public PultItem SelectedPult
        {
            get { return selectedPult; }
            set { selectedPult = value; OnPropertyChanged("SelectedPult"); }
        }

        public ObjItem SelectedObj
        {
            get { return selectedObj; }
            set { selectedObj = value; OnPropertyChanged("SelectedObj"); }
        }

        public EthItem SelectedEth
        {
            get { return selectedEth; }
            set { selectedEth = value; OnPropertyChanged("SelectedEth"); }
        }

        public Wrls Wireless
        {
            get { return wireless; }
            set { wireless = value; OnPropertyChanged("Wireless"); }
        }

        public WiFiItem WiFi
        {
            get { return wifi; }
            set { wifi = value; OnPropertyChanged("WiFi"); }
        }

        public RemoteItem SelectedRemote
        {
            get { return selectedRemote; }
            set { selectedRemote = value; OnPropertyChanged("SelectedRemote"); }
        }

        public OtherItem SelectedOther
        {
            get { return selectedOther; }
            set { selectedOther = value; OnPropertyChanged("SelectedOther"); }
        }

        public GsmItem SelectedGsm
        {
            get { return selectedGsm; }
            set { selectedGsm = value; OnPropertyChanged("SelectedGsm"); }
        }

        public InfItem SelectedInf
        {
            get { return selectedInf; }
            set { selectedInf = value; OnPropertyChanged("SelectedInf"); }
        }

        public CurrentUserAccount SelectedUserAccount
        {
            get { return selectedUserAccount; }
            set { selectedUserAccount = value; OnPropertyChanged("SelectedUserAccount"); }
        }

        public CurrentDevice SelectedDevice
        {
            get { return selectedDevice; }
            set { selectedDevice = value; OnPropertyChanged("SelectedDevice"); }
        }

        public ItemObservableCollection<BlockItem> BlockCollection
        {
            get { return blockCollection; }
            set { blockCollection = value; OnPropertyChanged("BlockCollection"); }
        }
        /// <summary>
        /// After notifying, a non-null block selection does work for its BlockValue. Sh rebuilds
        /// loops with ComplementLoop followed by SeparateLoop. Mod, Out, Zone and Pult cast
        /// CurControl to their matching control type and call InitControl. Other block kinds do
        /// nothing. Any exception, an invalid cast included, is logged and shown in the status bar,
        /// and the new selection stays stored.
        /// </summary>
        public BlockItem SelectedBlock
        {
            get { return selectedBlock; }
            set
            {
                selectedBlock = value;
                OnPropertyChanged("SelectedBlock");
                if (selectedBlock != null)
                {
                    try
                    {
                        switch (selectedBlock.BlockValue)
                        {
                            case Blocks.Sh:
                                ComplementLoop();
                                SeparateLoop();
                                break;
                            case Blocks.Mod:
                                ((ModControl)selectedBlock.CurControl).InitControl();
                                break;
                            case Blocks.Out:
                                ((OutControl)selectedBlock.CurControl).InitControl();
                                break;
                            case Blocks.Zone:
                                ((ZoneControl)selectedBlock.CurControl).InitControl();
                                break;
                            case Blocks.Pult:
                                ((PultControl)selectedBlock.CurControl).InitControl();
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Err(ex);
                        // Sets a fixed status-bar message; the exception details go only to the
                        // log.
                        Statusbar = "ошибка формирования списка Шлейфов/Выходов";
                    }
                }
            }
        }

        #region Props Frame


        /// <summary>
        /// Stores the value in Const.CurrentUserAccount rather than in an instance field, so
        /// NameAppUser reads and writes that shared value.
        /// </summary>
        string nameAppUser
        {
            get { return Const.CurrentUserAccount; }
            set { Const.CurrentUserAccount = value; }
        }

        public string NameAppUser
        {
            get { return nameAppUser; }
            set
            {
                nameAppUser = value;
                OnPropertyChanged("NameAppUser");
            }
        }

        public string Statusbar
        {
            get { return statusbar; }
            set
            {
                statusbar = value;
                OnPropertyChanged("Statusbar");
            }
        }

        public int Progressbar
        {
            get { return progressbar; }
            set
            {
                progressbar = value;
                OnPropertyChanged("Progressbar");
            }
        }

        public bool BusyFrame
        {
            get { return busyFrame; }
            set
            {
                busyFrame = value;
                OnPropertyChanged("BusyFrame");
            }
        }

        public string BusyFrameContent
        {
            get { return busyFrameContent; }
            set
            {
                busyFrameContent = value;
                OnPropertyChanged("BusyFrameContent");
            }
        }

        public string BusyFrameSmallContent
        {
            get { return busyFrameSmallContent; }
            set
            {
                busyFrameSmallContent = value;
                OnPropertyChanged("BusyFrameSmallContent");
            }
        }

        public bool CancelAsync
        {
            get { return cancelAsync; }
            set
            {
                cancelAsync = value;
                OnPropertyChanged("CancelAsync");
            }
        }

        public string NameCurrentDevice
        {
            get { return nameDevice; }
            set
            {
                nameDevice = value;
                OnPropertyChanged("NameCurrentDevice");
            }
        }

        public string NameCurrentChannel
        {
            get { return nameCurrentChannel; }
            set
            {
                nameCurrentChannel = value;
                OnPropertyChanged("NameCurrentChannel");
            }
        }

        public int IndCurPart
        {
            get { return indCurPart; }
            set
            {
                indCurPart = value;
                OnPropertyChanged("IndCurPart");
            }
        }

        public bool PartFiltred
        {
            get { return partFiltred; }
            set
            {
                partFiltred = value;
                OnPropertyChanged("PartFiltred");
            }
        }

        /// <summary>
        /// Each assignment writes the LastPass setting and saves the settings at once.
        /// </summary>
        public string LastRemotePassword
        {
            get { return Properties.Settings.Default.LastPass; }
            set
            {
                Properties.Settings.Default.LastPass = value;
                Properties.Settings.Default.Save();
                OnPropertyChanged("LastRemotePassword");
            }
        }

        /// <summary>
        /// Writes the Extended setting without calling Save, so the value persists only when
        /// Settings.Default.Save runs elsewhere.
        /// </summary>
        public bool Extended
        {
            get { return Properties.Settings.Default.Extended; }
            set
            {
                Properties.Settings.Default.Extended = value;
                OnPropertyChanged("Extended");
            }
        }

        /// <summary>
        /// Reads the serial number of the first module in Conf.Mod, so Conf.Mod must have at least
        /// one entry. There is no change notification for this value.
        /// </summary>
        public uint SerialNum { get { return Conf.Mod[0].ModulSerialNmb; } }
        #endregion    

        /// <summary>
        /// Attaches handlers with += only, so every object and collection referenced here must be
        /// non-null, and a second call would attach each handler twice. Handlers on nested
        /// collections (MS interfaces, user type-on lists, output functions) are attached later
        /// from the handlers below.
        /// </summary>
        public void ViewModelEventSubscribe()
        {
            wireless.PropertyChanged += SelectedWrls_PropertyChanged;
            selectedRemote.PropertyChanged += SelectedRemote_PropertyChanged;
            selectedOther.PropertyChanged += SelectedOther_PropertyChanged;
            selectedGsm.PropertyChanged += SelectedGsm_PropertyChanged;
            selectedEth.PropertyChanged += SelectedEth_PropertyChanged;
            selectedObj.PropertyChanged += SelectedObj_PropertyChanged;
            MSCollection.ItemPropertyChanged += MSCollection_ItemPropertyChanged;
            wireless.WrlsSensCollection.ItemPropertyChanged += WrlsSensCollection_ItemPropertyChanged;
            wireless.WrlsSensCollection.CollectionChanged += WrlsSensCollection_CollectionChanged;
            UserCollection.ItemPropertyChanged += UserCollection_ItemPropertyChanged;
            OutCollection.ItemPropertyChanged += OutCollection_ItemPropertyChanged;
            PultCollection.ItemPropertyChanged += PultCollection_ItemPropertyChanged;
            ShCollection.ItemPropertyChanged += ShCollection_ItemPropertyChanged;
            ModCollection.ItemPropertyChanged += ModCollection_ItemPropertyChanged;
            ZoneCollection.ItemPropertyChanged += ZoneCollection_ItemPropertyChanged;
            PartCollection.ItemPropertyChanged += PartCollection_ItemPropertyChanged;
            VirtualPartCollection.ItemPropertyChanged += VirtualPartCollection_ItemPropertyChanged;
            WiFi.PropertyChanged += WiFi_PropertyChanged;
        }


        /// <summary>
        /// Attaches the function handler to the selected output's FuncOutCollection; removing it
        /// first keeps a single subscription across repeated calls. Does nothing when no output is
        /// selected.
        /// </summary>
        public void FuncOutEventSubscribe()
        {
            if (SelectedOut == null) return;

            SelectedOut.FuncOutCollection.ItemPropertyChanged -= FuncOutCollection_ItemPropertyChanged;
            SelectedOut.FuncOutCollection.ItemPropertyChanged += FuncOutCollection_ItemPropertyChanged;
        }
        /// <summary>
        /// Adding or removing wireless sensors rebuilds the output lists and the users' sensor
        /// lists, because both draw on the sensor set.
        /// </summary>
        private void WrlsSensCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OutCollectionCompose();
            UserSensCompose(UserCollection);
        }

        private void SelectedOther_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            spy.TurnOnBlockItem(BlockCollection, Blocks.Other, "1");
        }

        /// <summary>
        /// The handler detaches itself while it runs, because it writes wireless.ManufactTabInd and
        /// WrlsIsCreated, which would raise PropertyChanged and re-enter it. It re-attaches at the
        /// end. If a call in between throws, the handler stays detached.
        /// </summary>
        void SelectedWrls_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            wireless.PropertyChanged -= SelectedWrls_PropertyChanged;

            // These names track tab, selection or button state. Any other property change counts
            // as a change to the Wrls block.
            if (e.PropertyName != "SelectedWrlsSens" &&
                e.PropertyName != "ManufactTabInd" &&
                e.PropertyName != "SelectedReceiver" &&
                e.PropertyName != "DisplayCurRetranslator" &&
                e.PropertyName != "WrlsSensDelButEnabled")
            {
                spy.TurnOnBlockItem(BlockCollection, Blocks.Wrls, "1");
            }

            // A new manufacturer index is copied to the tab index, and WrlsIsCreated is set to
            // false.
            if (e.PropertyName == "ManufactInd")
            {
                wireless.ManufactTabInd = wireless.ManufactInd;
                wireless.WrlsIsCreated = false;
            }

            if (e.PropertyName == "SelectedWrlsSens")
            {
                // A newly selected sensor gets its Locate value from Finder.StaffInZone over all
                // zones; a null selection is skipped.
                if (Wireless.SelectedWrlsSens != null) Wireless.SelectedWrlsSens.Locate = new Finder().StaffInZone(ZoneCollection, Wireless.SelectedWrlsSens);
            }

            wireless.PropertyChanged += SelectedWrls_PropertyChanged;
        }

        /// <summary>
        /// Changes other than the network list, the state and the selected network are passed to
        /// the Wifi block.
        /// </summary>
        void WiFi_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "WifiNetList" && e.PropertyName != "WifiState" && e.PropertyName != "SelectedWifiNet")
            {
                spy.TurnOnBlockItem(BlockCollection, Blocks.Wifi, "1");
            }

            // Turning Wi-Fi use on or off triggers WriteConfiguration(false).
            if(e.PropertyName == "UseWiFi")
            {
                WriteConfiguration(false);
            }
        }

        void SelectedRemote_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            spy.TurnOnBlockItem(BlockCollection, Blocks.Remote, "1");
        }


        void SelectedObj_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            spy.TurnOnBlockItem(BlockCollection, Blocks.Obj, "1");
        }

        void SelectedEth_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            spy.TurnOnBlockItem(BlockCollection, Blocks.Eth, "1");
        }

        void SelectedGsm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            spy.TurnOnBlockItem(BlockCollection, Blocks.Gsm, "1");
        }

        void PultCollection_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs<PultItem> e)
        {
            spy.TurnOnBlockItem(BlockCollection, Blocks.Pult, e.Item.TitleInd);
        }

        /// <summary>
        /// Changes other than interface selection are passed to the MS block under the changed
        /// item's TitleInd. On every item change the selected MS's three nested collections then
        /// get their handlers re-attached, with remove-then-add keeping a single subscription each.
        /// Without a selected MS nothing is attached.
        /// </summary>
        void MSCollection_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs<MSItem> e)
        {
            if (e.PropertyName != "SelectedInterfaceFirstMS" && e.PropertyName != "SelectedInterfaceSecondMS")
            {
                spy.TurnOnBlockItem(BlockCollection, Blocks.MS, e.Item.TitleInd);
            }

            if (SelectedMS == null) return;
            SelectedMS.InterfaceFirstMSCollection.ItemPropertyChanged -= InterfaceFirstMSCollection_ItemPropertyChanged;
            SelectedMS.InterfaceSecondMSCollection.ItemPropertyChanged -= InterfaceSecondMSCollection_ItemPropertyChanged;
            SelectedMS.MSDataGridCollection.ItemPropertyChanged -= MSDataGridCollection_ItemPropertyChanged;
            SelectedMS.InterfaceFirstMSCollection.ItemPropertyChanged += InterfaceFirstMSCollection_ItemPropertyChanged;
            SelectedMS.InterfaceSecondMSCollection.ItemPropertyChanged += InterfaceSecondMSCollection_ItemPropertyChanged;
            SelectedMS.MSDataGridCollection.ItemPropertyChanged += MSDataGridCollection_ItemPropertyChanged;

        }

        /// <summary>
        /// Acts on selectedMS.SelectedInterfaceFirstMS whichever interface item raised the event,
        /// so that selection must be non-null when IfMSTypeItem changes. The MS block is always
        /// passed with the selected MS's TitleInd.
        /// </summary>
        void InterfaceFirstMSCollection_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs<InterfaceMSItem> e)
        {
            if (selectedMS == null) return;

            if (e.PropertyName == "IfMSTypeItem")
            {
                // Choosing the NoneInterface ("Отключен") type deactivates the selected interface; any other
                // type activates it.
                switch (EnumHelper.GetItemFromDescription<InterfaceType>(selectedMS.SelectedInterfaceFirstMS.IfMSTypeItem))
                {
                    case InterfaceType.NoneInterface:
                        selectedMS.SelectedInterfaceFirstMS.Active = false;
                        break;
                    default:
                        selectedMS.SelectedInterfaceFirstMS.Active = true;
                        break;
                }
            }
            spy.TurnOnBlockItem(BlockCollection, Blocks.MS, SelectedMS.TitleInd);
        }

        /// <summary>
        /// Mirrors the first-interface handler for the second interface. Setting NoneInterface
        /// clears Active and any other type sets it, and then the MS block is passed under the
        /// selected MS's TitleInd.
        /// </summary>
        void InterfaceSecondMSCollection_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs<InterfaceMSItem> e)
        {
            if (selectedMS == null) return;

            if (e.PropertyName == "IfMSTypeItem")
            {
                switch (EnumHelper.GetItemFromDescription<InterfaceType>(selectedMS.SelectedInterfaceSecondMS.IfMSTypeItem))
                {
                    case InterfaceType.NoneInterface:
                        selectedMS.SelectedInterfaceSecondMS.Active = false;
                        break;
                    default:
                        selectedMS.SelectedInterfaceSecondMS.Active = true;
                        break;
                }
            }
            spy.TurnOnBlockItem(BlockCollection, Blocks.MS, SelectedMS.TitleInd);
        }

        /// <summary>
        /// Uses SelectedMS.TitleInd, not the changed grid row, because the grid belongs to the
        /// selected MS.
        /// </summary>
        void MSDataGridCollection_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs<MSDataGrid> e)
        {
            spy.TurnOnBlockItem(BlockCollection, Blocks.MS, SelectedMS.TitleInd);
        }

        /// <summary>
        /// Only changes to relay, fire-attention time and description are passed on, and this path
        /// uses TurnOnBlockItemFromZero with the sensor's TitleInd.
        /// </summary>
        void WrlsSensCollection_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs<WrlsSensItem> e)
        {
            if (e.PropertyName == "SensRelay" || e.PropertyName == "AttentionToFireTime" || e.PropertyName == "Description")
            {
                spy.TurnOnBlockItemFromZero(BlockCollection, Blocks.Sens, e.Item.TitleInd);
            }
        }

        /// <summary>
        /// True only when a user is selected and its ID equals the given one, so edits to other
        /// users are told apart from edits to the current one.
        /// </summary>
        private bool IsCurrentItemChange(int ID)
        {
            if (SelectedUser == null) return false;
            return ID == SelectedUser.ID;
        }

        /// <summary>
        /// Most user edits pass the Users block with the user's TitleInd. Selection changes,
        /// SensModel and SensIndItem are excluded. A SensIndItem change first refreshes the user's
        /// sensor description and passes the block only when it is the selected user. A change to
        /// Active on the selected user that turns it on rebuilds all users' sensor lists. Then the
        /// selected user's nested collections get handlers re-attached.
        /// </summary>
        void UserCollection_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs<UserItem> e)
        {
            if (e.PropertyName != "SelectedPartTypeOn" && e.PropertyName != "SensModel" && e.PropertyName != "SensIndItem")
            {
                spy.TurnOnBlockItem(BlockCollection, Blocks.Users, e.Item.TitleInd);
            }
            if (e.PropertyName == "SensIndItem")
            {
                UserSensDescription(e.Item);

                if (IsCurrentItemChange(e.Item.ID))
                {
                    spy.TurnOnBlockItem(BlockCollection, Blocks.Users, e.Item.TitleInd);
                }
            }

            if (e.PropertyName == "Active")
            {
                if (IsCurrentItemChange(e.Item.ID))
                {
                    if (e.Item.Active)
                    {
                        UserSensCompose(UserCollection);
                    }
                }
            }

            // The remaining steps need a selected user. Its PartTypeOnCollection is re-attached on
            // every user change, in case SelectedUser changed without its setter subscribing.
            if (SelectedUser == null) return;
            SelectedUser.PartTypeOnCollection.ItemPropertyChanged -= UserPartTypeOnCollection_ItemPropertyChanged;
            SelectedUser.PartTypeOnCollection.ItemPropertyChanged += UserPartTypeOnCollection_ItemPropertyChanged;

            // A new type-on partition selection gets a handler on its TypeOnCollection;
            // SelectedPartTypeOn must be non-null when this name is raised.
            if (e.PropertyName == "SelectedPartTypeOn")
            {
                SelectedUser.SelectedPartTypeOn.TypeOnCollection.ItemPropertyChanged -= UserTypeOnCollection_ItemPropertyChanged;
                SelectedUser.SelectedPartTypeOn.TypeOnCollection.ItemPropertyChanged += UserTypeOnCollection_ItemPropertyChanged;
            }
        }

        /// <summary>
        /// Edits to a user's partition type-on items, other than changing the selected type, are
        /// passed on under the selected user's TitleInd. This handler is attached only to the
        /// selected user's collection.
        /// </summary>
        private void UserPartTypeOnCollection_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs<UserPartTypeOnItem> e)
        {
            if (e.PropertyName != "SelectedTypeOn")
            {
                spy.TurnOnBlockItem(BlockCollection, Blocks.Users, SelectedUser.TitleInd);
            }
        }

        /// <summary>
        /// Any change to a type-on entry of the selected user's chosen partition is passed on under
        /// that user's TitleInd.
        /// </summary>
        private void UserTypeOnCollection_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs<TypeOnItem> e)
        {
            spy.TurnOnBlockItem(BlockCollection, Blocks.Users, SelectedUser.TitleInd);
        }

        /// <summary>
        /// Changes other than selection, derived location and model fields are passed to the Out
        /// block under the changed output's TitleInd. With an output selected, a location or type
        /// change refreshes all output descriptions. A second-location change rebuilds the selected
        /// output's control part, a first-location change its sub-items, and a type change the
        /// whole output. These rebuilds target selectedOut, not e.Item. The function handler is
        /// then re-attached.
        /// </summary>
        void OutCollection_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs<OutItem> e)
        {
            if (e.PropertyName != "SelectedFuncOut" && e.PropertyName != "NearIndexInPart" && e.PropertyName != "LocationSecondItems" && e.PropertyName != "IsEnabledFaultOut" && e.PropertyName != "SensModel")
            {
                spy.TurnOnBlockItem(BlockCollection, Blocks.Out, e.Item.TitleInd);
            }

            if (selectedOut == null) return;

            if (e.PropertyName == "LocationFirstItem" || e.PropertyName == "LocationSecondIndex" || e.PropertyName == "TypeOut")
            {
                OutCollectionDescription();
            }
            if (e.PropertyName == "LocationSecondIndex")
            {
                OutCtrlCompose(selectedOut);
            }
            if (e.PropertyName == "LocationFirstItem")
            {
                OutSubCompose(selectedOut, true);
            }
            if (e.PropertyName == "TypeOut")
            {
                OutCompose(selectedOut, true);
            }
            SelectedOut.FuncOutCollection.ItemPropertyChanged -= FuncOutCollection_ItemPropertyChanged;
            SelectedOut.FuncOutCollection.ItemPropertyChanged += FuncOutCollection_ItemPropertyChanged;
        }

        /// <summary>
        /// Function edits are passed under the selected output's TitleInd, because handlers are
        /// attached only to that output's FuncOutCollection; nothing happens without a selected
        /// output.
        /// </summary>
        void FuncOutCollection_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs<FuncOutItem> e)
        {
            if (selectedOut == null) return;

            spy.TurnOnBlockItem(BlockCollection, Blocks.Out, SelectedOut.TitleInd);
        }
    }
}
