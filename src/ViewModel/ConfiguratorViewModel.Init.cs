/*
 * Builds and wires the configurator's view model. The constructor hooks the protocol and route
 * callbacks and starts a connection if none exists. It builds controls and data collections for
 * the device type saved in the configuration, reads the panel when a channel is known, starts an
 * update check and starts a keep-alive timer. SetDev switches the device type: it clears the load
 * flags, recreates the user controls, and then InitModel rebuilds every collection, selection and
 * view from InstanceCreators, which needs those controls. Module filters, the message-filter
 * bitmask and the status, progress and async-cancel handlers raised by Protocol are here too,
 * followed by commands created on first access and cached.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Fiber.Model;
using Fiber.Properties;
using Fiber.Service;
using Fiber.View;
using System;
using Microsoft.Win32;
using System.ComponentModel;
using System.Windows.Threading;
using Fiber.ControllerRaw;
using ToastNotifications;
using ToastNotifications.Position;
using ToastNotifications.Lifetime;
using ToastNotifications.Messages;
using ToastNotifications.Core;
using Application = System.Windows.Application;
using System.Collections.Specialized;

namespace Fiber.ViewModel
{
    public partial class ConfiguratorViewModel : INPC
    {
        #region Fields

        private Random Rand = new Random();
        private byte rnd = 88;
        /// <summary>
        /// When true, OnWindowClosing leaves Road open and closes only the protocol.
        /// </summary>
        private bool TieDlgActive = false;
        private Configuration Conf = Configuration.Instance();
        private Tract Road = Tract.Instance();
        private Authorization Auth = new Authorization();
        private Protocol proto = new Protocol();
        private bool repeatPolling = false;
        private ItemObservableCollection<UserItem> saveUserColl = null;
        private ItemObservableCollection<PultItem> savePultColl = null;
        private Visibility showWifiConnectInd = Visibility.Hidden;
        /// <summary>
        /// Initial status bar text, shown until Road or the protocol reports a status.
        /// </summary>
        private string statusbar = "Прибор не подключен";
        private int progressbar = 0;
        private readonly Spy spy = new Spy();
        private string busyFrameSmallContent = "Для отмены нажмите Esc";

        #endregion

        #region Constructor
        public ConfiguratorViewModel()
        {
            // Both handlers are assigned rather than added, so a newer view model replaces the
            // earlier target. SetDevEvent lets other code switch the device type through SetDev.
            ResetBlockEvent.Handler = new ResetBlockEvent.callbackEvent((new ResetConfRaw()).ResetRawBlock);
            SetDevEvent.Handler = new SetDevEvent.callbackEvent(SetDev);
            // The protocol callbacks are subscribed before Road.Connect and LoadConfiguration, so
            // status, progress and async start or finish raised during the first read reach the
            // status bar and CancelAsync.
            proto.StoreInterface += FromUI;
            proto.Statusbar += UpdateStatus;
            proto.Progressbar += UpdateProgress;
            proto.AsyncStart += StartAsync;
            proto.AsyncFinish += EndAsync;

            // Toasts are 200 wide and not topmost. They sit at the bottom-right of the first open
            // Configurator window, 10 pixels in from each edge.
            notifier = new Notifier(cfg =>
            {
                cfg.DisplayOptions.Width = 200;
                cfg.DisplayOptions.TopMost = false;
                cfg.PositionProvider = new WindowPositionProvider(
                    parentWindow: Application.Current.Windows.OfType<Configurator>().FirstOrDefault(),
                    corner: Corner.BottomRight,
                    offsetX: 10,
                    offsetY: 10);

                // Each toast lives 5 seconds, and at most 5 are shown at once.
                cfg.LifetimeSupervisor = new TimeAndCountBasedLifetimeSupervisor(notificationLifetime: TimeSpan.FromSeconds(5), maximumNotificationCount: MaximumNotificationCount.FromCount(5));
                // The notifier posts toasts through the application dispatcher, so callbacks such
                // as the version check can raise them.
                cfg.Dispatcher = Application.Current.Dispatcher;
            });

            // Subscribed before Connect, so the outcome of the first connection attempt reaches
            // the status bar through Road_eventEndConnect.
            Road.EventEndConnect += Road_eventEndConnect;
            // Connect starts only when no route exists yet; an existing route is reused.
            if (Road.CheckConnect() == false)
                Road.Connect();

            SelectedUserAccount = new CurrentUserAccount();

            // The device type stored in the configuration builds the controls and collections
            // before the first read. LoadConfiguration runs only when a channel is already known;
            // otherwise the model stays as built and nothing is read from the panel.
            SetDev(Constants.intToDeviceType(Conf.Info.code_device));

            if (CurrentDevice.CurCon != ConnectType.NoConnect)
                LoadConfiguration();

            CheckVersion vers = new CheckVersion();
            // Subscribed before LoadVersion, so an update reported during that call still raises a
            // toast.
            vers.UpdAvailable += Check_UpdAvailable;
            vers.LoadVersion();

            // Started last; its first tick comes 30 seconds after construction.
            TimerInit();
        }
        #endregion

        #region Accessed to all fields and properties
        /// <summary>
        /// Таймер, собачка
        /// </summary>
        private void TimerInit()
        {
            // DispatcherTimer ticks on the dispatcher thread, the same thread that runs the
            // commands and property updates of this view model.
            timer = new DispatcherTimer();
            timer.Tick += Timer_Tick;
            timer.Interval = new TimeSpan(0, 0, 0, 30, 0);
            timer.Start();
        }

        /// <summary>
        /// Does nothing when no timer exists, so it can be called more than once. Unhooking Tick
        /// and dropping the reference detaches the timer from this view model.
        /// </summary>
        private void TimerRemove()
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Tick -= Timer_Tick;
                timer = null;
            }
        }

        /// <summary>
        /// With 30-second ticks and a 120-second limit, the extension goes out 120 to 150 seconds
        /// after the last activity. Example: with activity at 0 s, the tick at 120 s fails the
        /// check (120 is not &gt; 120), so the request goes out at the 150 s tick.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            #region Собачка
            // Если с последнего обращения к прибору прошло 120 секунд
            if ((DateTime.Now - lastActTime).TotalSeconds > 120)
            {
                // lastActTime is reset before the request, so the next extension waits another 120
                // seconds unless UpdateStatus moves it later.
                lastActTime = DateTime.Now;
                proto.AcccessExtendSession();
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// Raised by CheckVersion, whose text is appended to the toast message. Clicking the toast
        /// opens the update window through OpenWindowUpdate, the same handler as the Update
        /// command. With no close button and no freeze on hover, the toast leaves after the
        /// 5-second lifetime or when the count limit pushes it out.
        /// </summary>
        private void Check_UpdAvailable(string message)
        {
            var options = new MessageOptions
            {
                FontSize = 14,
                FreezeOnMouseEnter = false,
                ShowCloseButton = false,
                NotificationClickAction = OpenWindowUpdate
            };

            notifier.ShowInformation("Доступно обновление " + message, options);
        }

        /// <summary>
        /// Called when the main window closes. The server list is saved before anything is torn
        /// down. Unsubscribing EventEndConnect stops Road from calling back into this view model,
        /// and the notifier is disposed only if it was created.
        /// </summary>
        public void OnWindowClosing()
        {
            SaveServersStore();
            proto.Close();
            if (!TieDlgActive)
                Road.Close();

            Road.EventEndConnect -= Road_eventEndConnect;

            if (notifier != null)
                notifier.Dispose();
        }

        /// <summary>
        /// Returns fresh user controls on every call, keyed by short names that InitModel and
        /// BlockCollectionCreator look up. Only the three device types listed get an "eth" entry;
        /// every other key is present for each device. Dictionary.Add throws ArgumentException on a
        /// repeated key, so each key may appear once.
        /// </summary>
        private Dictionary<string, UserControl> CreateControls (DeviceType device)
        {
            Dictionary<string, UserControl> uc = new Dictionary<string, UserControl>();

            switch (device)
            {
                case DeviceType.OP4GsmEth: // OP4-3.01 OP-4GSM-Eth v.x.xx
                case DeviceType.OP4GsmV2Eth: // OP-4GSM v.x.xx (new App)
                case DeviceType.OP4GsmCompactEth: // OP-4GSM v.x.xx (new App)
                    uc.Add("eth", new EthControl());
                    break;
            }
            uc.Add("obj", new ObjControl());
            uc.Add("gsm", new GsmControl());
            uc.Add("inf", new InfControl());
            uc.Add("remote", new RemoteControl());
            uc.Add("other", new OtherControl());
            uc.Add("sh", new ShControl());
            uc.Add("shSingle", new ShControlSingle());
            uc.Add("shDouble", new ShControlDouble());
            uc.Add("shFire", new ShControlFire());
            uc.Add("shTech", new ShControlTech());
            uc.Add("out", new OutControl());
            uc.Add("zone", new ZoneControl());
            uc.Add("user", new UsersControl());
            uc.Add("part", new PartControl());
            uc.Add("ms", new MSControl());
            uc.Add("wrls", new WrlsControl());
            uc.Add("mod", new ModControl());
            uc.Add("pult", new PultControl());
            uc.Add("wifi", new WifiControl());
            return uc;
        }

        /// <summary>
        /// Callback событие от класса Road. Визуальное оповещение состояния маршрута в строке состояния.
        /// </summary>
        /// <param name="result">Есть маршрут или нет</param>
        /// <param name="msg">Для строки состояния</param>
        private void Road_eventEndConnect(bool result, string msg)
        {
            // The result flag is ignored; only the message is shown.
            Statusbar = msg;
        }

        /// <summary>
        /// Устанавливаем текущий Device
        /// </summary>
        public void SetDev(DeviceType current)
        {
            CurrentDevice.CurDev = current;
            NameCurrentDevice = CurrentDevice.CurDev.Description();
            NameCurrentChannel = CurrentDevice.CurCon.Description();
            // Both flags are cleared even for NoDevice, so a configuration read or opened for the
            // previous device no longer counts as loaded.
            CurrentDevice.confLoaded = false;
            CurrentDevice.confFromFile = false;

            // With NoDevice, the controls and collections of the previous device stay in place;
            // only the names and flags change.
            if (current == DeviceType.NoDevice) return;

            // Controls must exist before InitModel, which reads userControls["shSingle"] and hands
            // the whole dictionary to BlockCollectionCreator. If this step were skipped, those
            // lookups would see the previous device's controls or throw KeyNotFoundException.
            userControls = CreateControls(CurrentDevice.CurDev);

            // Constants are switched before InitModel, so anything read from Constants while the
            // collections are built matches the new device.
            Constants.SetVal(CurrentDevice.CurDev);

            InitModel(CurrentDevice.CurDev);
        }

        /// <summary>
        /// Filter for a view of ModCollection that keeps active modules. The item must be a
        /// ModItem; the as-cast gives null otherwise, and reading Active would then throw.
        /// </summary>
        public bool ModFilter(object item)
        {
            ModItem mod = item as ModItem;
            
            if (!mod.Active)
                return false;

            return true;
        }

        /// <summary>
        /// Keeps active pult modules, dropping any whose TitleInd is "0". ModFilter does not check
        /// TitleInd. Example: an active pult with TitleInd "0" is rejected, and one with "3" is
        /// accepted.
        /// </summary>
        public bool PultFilter(object item)
        {
            ModItem mod = item as ModItem;

            if (!mod.Active)
                return false;

            if (mod.TitleInd == "0")
                return false;

            return mod.IsPult;
        }

        /// <summary>
        /// Same rules as PultFilter, but it keeps modules whose IsIOExtender is set.
        /// </summary>
        public bool IOExtendersFilter(object item)
        {
            ModItem mod = item as ModItem;

            if (!mod.Active)
                return false;

            if (mod.TitleInd == "0")
                return false;

            return mod.IsIOExtender;
        }

        /// <summary>
        /// Replaces every collection and its current selection with new ones from InstanceCreators
        /// for the device. Each selection takes element 0, so each creator must return at least one
        /// item, or the indexer throws ArgumentOutOfRangeException.
        /// </summary>
        private void InitModel(DeviceType device)
        {
            //Далее, после установки типа конфигуратора, формируем коллекции конкретного прибора
            InstanceCreators Creators = new InstanceCreators(device);

            // Placeholder sensor with a "none" title and an empty type, handed to
            // UserCollectionCreator.
            NoItem = new WrlsSensItem();
            NoItem.TitleInd = "Нет";
            NoItem.SensType = "";

            PultCollection = Creators.PultCollectionCreator();
            SelectedPult = PultCollection[0];

            ModCollection = Creators.ModCollectionCreator();
            SelectedMod = ModCollection[0];
            SelectedMainMod = ModCollection[0];
            SelectedIOMod = ModCollection[0];
            
            // GetDefaultView returns the single view WPF keeps for a source collection. These
            // three properties therefore hold that one view of ModCollection, and sorting or
            // filtering set on it applies to every binding of ModCollection.
            ModCollectionView = CollectionViewSource.GetDefaultView(ModCollection);
            PultCollectionView = CollectionViewSource.GetDefaultView(ModCollection);
            IOExtendersCollectionView = CollectionViewSource.GetDefaultView(ModCollection);

            // Sh items are built with the single-loop control. The view sorts them by ID
            // ascending, so they appear in ID order whatever order the creator used.
            ShCollection = Creators.ShCollectionCreator(userControls["shSingle"]);
            ShCollectionView = CollectionViewSource.GetDefaultView(ShCollection);
            ShCollectionView.SortDescriptions.Add(new SortDescription("ID", ListSortDirection.Ascending));

            OutCollection = Creators.OutCollectionCreator();
            SelectedOut = OutCollection[0];

            ZoneCollection = Creators.ZoneCollectionCreator();
            SelectedZone = ZoneCollection[0];
            // The first loop of the first zone is selected too, so that zone must have at least
            // one loop.
            SelectedZone.SelectedZoneLoop = SelectedZone.ZoneLoopCollection[0];

            SensorsCollection = Creators.SensorsCollectionCreator();

            VirtualPartCollection = Creators.PartVirtualCollectionCreator();
            CurrentVirtualPart = VirtualPartCollection[0];

            UserCollection = Creators.UserCollectionCreator(NoItem);
            SelectedUser = UserCollection[0];

            PartCollection = Creators.PartCollectionCreator();
            PartCollectionView = CollectionViewSource.GetDefaultView(PartCollection);
            SelectedPart = PartCollection[0];
            // A separate CollectionViewSource gives ActivePartitions a view of its own.
            // ActivePartitionsFilter can then hide partitions there without touching
            // PartCollectionView, the default view of the same collection.
            CollectionViewSource collViewSrc = new CollectionViewSource();
            collViewSrc.Source = PartCollection;
            ActivePartitions = collViewSrc.View;
            ActivePartitions.Filter = ActivePartitionsFilter;

            Wireless = Creators.WrlsCreator();
            WiFi = Creators.WifiCreator();

            MSCollection = Creators.MSCollectionCreator();
            SelectedMS = MSCollection[0];

            SelectedRemote = Creators.SelectedRemoteCreator();
            SelectedOther = Creators.SelectedOtherCreator();
            // These four start as new empty items rather than coming from the creators.
            SelectedEth = new EthItem();
            SelectedObj = new ObjItem();
            SelectedGsm = new GsmItem();
            SelectedInf = new InfItem();

            // Blocks receive the control dictionary, which is why SetDev calls CreateControls
            // before InitModel.
            BlockCollection = Creators.BlockCollectionCreator(userControls);
            SelectedBlock = BlockCollection[0];

            SortPartCollection = Creators.SortPartCollectionCreator();
            CurrentSortPart = SortPartCollection[0];

            // Each device switch replaces serversStore with a fresh copy of the saved list.
            InitServersStore();

            // Event subscription comes last, when every collection and selection above already
            // exists.
            ViewModelEventSubscribe();
        }

        private void InitServersStore()
        {
            // With no saved list, a single loopback entry is created and stored in the settings
            // object.
            if (Settings.Default.Servers == null)
            {
                var lst = new StringCollection();
                lst.Add("127.0.0.1");
                Settings.Default.Servers = lst;
            }
            
            // The stored strings are copied into a new ObservableCollection, so edits in the UI
            // stay apart from the settings until SaveServersStore writes them back.
            serversStore = new ObservableCollection<string>();

            foreach (var item in Settings.Default.Servers)
            {
                serversStore.Add(item);
            }
        }

        /// <summary>
        /// The stored list is replaced as a whole, so entries removed in the UI are also removed
        /// from the settings; the server first in the settings, the one chosen in the settings
        /// window, stays first. Nothing is saved if the store was never initialised.
        /// </summary>
        private void SaveServersStore()
        {
            if (ServersStore != null)
                Settings.Default.SaveServers(ServersStore);
        }

        /// <summary>
        /// Bit 0 of mask accepts every event group; otherwise bit eventGroup decides. Example: mask
        /// 10 (binary 1010) accepts group 3 (8 &amp; 10 = 8) and rejects group 2 (4 &amp; 10 = 0).
        /// C# keeps only the low 5 bits of an int shift count, so group 32 tests bit 0 again and is
        /// rejected here.
        /// </summary>
        private bool MSFilterAccept(int mask, int eventGroup)
        {
            if ((mask & 1) > 0)
                return true;

            int MSMask = 1 << eventGroup;
            if ((MSMask & mask) > 0)
                return true;

            return false;
        }

        /// <summary>
        /// Applies mask to every row of the selected MS grid. When Set is true the result goes to
        /// FirstSection, otherwise to SecondSection, and the other column keeps its value. Nothing
        /// happens when no MS is selected.
        /// </summary>
        public void SetMSMSGFilter(int mask, bool Set)
        {
            if (SelectedMS == null)
                return;

            if (Set)
            {
                for (int i = 0; i < SelectedMS.MSDataGridCollection.Count; i++)
                    SelectedMS.MSDataGridCollection[i].FirstSection = MSFilterAccept(mask, SelectedMS.MSDataGridCollection[i].EventGroup);
            }
            else
            {
                for (int i = 0; i < SelectedMS.MSDataGridCollection.Count; i++)
                    SelectedMS.MSDataGridCollection[i].SecondSection = MSFilterAccept(mask, SelectedMS.MSDataGridCollection[i].EventGroup);
            }
        }

        /// <summary>
        /// Hooked to proto.StoreInterface in the constructor, so the protocol runs WriteSync
        /// whenever it raises that event.
        /// </summary>
        public void FromUI()
        {
            WriteSync();
        }

        /// <summary>
        /// Counterpart to FromUI; it runs ReadSync.
        /// </summary>
        private void ToUI()
        {
            ReadSync();
        }

        /// <summary>
        /// Each status message from the protocol also counts as device activity, which postpones
        /// the keep-alive request in Timer_Tick.
        /// </summary>
        private void UpdateStatus(string param)
        {
            lastActTime = DateTime.Now;
            Statusbar = param;
        }

        private void UpdateProgress(int param)
        {
            Progressbar = param;
        }

        /// <summary>
        /// AsyncStart sets CancelAsync and AsyncFinish clears it, so the flag is raised while a
        /// protocol operation is running.
        /// </summary>
        private void StartAsync()
        {
            CancelAsync = true;
        }

        private void EndAsync()
        {
            CancelAsync = false;
        }

        #region Commands

        /// <summary>
        /// Each command is created on first access and kept in its backing field, so every binding
        /// gets the same instance. The parameter is cast to string, so the binding must pass a
        /// string or null.
        /// </summary>
        public Command Sim1Template
        {
            get { return sim1Template ?? (sim1Template = new Command(s => SimTemplates.SetSim1(SelectedGsm, (string)s), true)); }
        }

        public Command Sim2Template
        {
            get { return sim2Template ?? (sim2Template = new Command(s => SimTemplates.SetSim2(SelectedGsm, (string)s), true)); }
        }

        public Command Abort
        {
            get { return abort ?? (abort = new Command(obj => PollingAbort(), true)); }
        }

        public Command PultInf
        {
            get { return pultInf ?? (pultInf = new Command(obj => ReadPultIdent(), true)); }
        }

        public Command PultStat
        {
            get { return pultStat ?? (pultStat = new Command(obj => TechnoDevicesPult(), true)); }
        }

        public Command PultTechInf
        {
            get { return pultTechInf ?? (pultTechInf = new Command(obj => TechnoDevicesSh(), true)); }
        }

        public Command ModAdd
        {
            get { return modAdd ?? (modAdd = new Command(obj => NewModule(), true)); }
        }

        public Command ModReplace
        {
            get { return modReplace ?? (modReplace = new Command(obj => ReplaceModule(), true)); }
        }

        public Command ModRemove
        {
            get { return modRemove ?? (modRemove = new Command(RemoveModule, true)); }
        }

        public Command ModInf
        {
            get { return modInf ?? (modInf = new Command(obj => ReadModIdent(), true)); }
        }

        public Command MainModInf
        {
            get { return mainModInf ?? (mainModInf = new Command(obj => CheckConnection(), true)); }
        }

        public Command ModStat
        {
            get { return modStat ?? (modStat = new Command(obj => ReadExpModCfg(obj), true)); }
        }

        public Command MainModStat
        {
            get { return mainmodStat ?? (mainmodStat = new Command(obj => TechnoDevices(), true)); }
        }

        public Command BatStat
        {
            get { return batStat ?? (batStat = new Command(obj => TestBattery(), true)); }
        }

        /// <summary>
        /// The lostFocus parameter is cast to bool?, so the binding must pass a bool or null; any
        /// other type throws InvalidCastException.
        /// </summary>
        public Command ModStatusInf
        {
            get { return modStatusInf ?? (modStatusInf = new Command(lostFocus => SetRefreshCommand((bool?)lostFocus), true)); }
        }

        public Command ModIdentify
        {
            get { return modIdentify ?? (modIdentify = new Command(ModulStartIdentify, true)); }
        }

        public Command ModMainTechInf
        {
            get { return modMainTechInf ?? (modMainTechInf = new Command(lostFocus => ModPolling((bool?)lostFocus), true)); }
        }

        /// <summary>
        /// SIM indices start at 0: 0 selects the first SIM and 1 the second.
        /// </summary>
        public Command SwithToSim1
        {
            get { return swithToSim1 ?? (swithToSim1 = new Command(obj => SwitchSimCommand(0), true)); }
        }

        public Command SwithToSim2
        {
            get { return swithToSim2 ?? (swithToSim2 = new Command(obj => SwitchSimCommand(1), true)); }
        }

        /// <summary>
        /// Channel test numbers start at 1, unlike the SIM indices above.
        /// </summary>
        public Command ChanalTestFirst
        {
            get { return chanalTestFirst ?? (chanalTestFirst = new Command(obj => OnRunPollingCommand(1), true)); }
        }

        public Command ChanalTestSecond
        {
            get { return chanalTestSecond ?? (chanalTestSecond = new Command(obj => OnRunPollingCommand(2), true)); }
        }

        public Command StartWiFiConnect
        {
            get { return startWiFiConnect ?? (startWiFiConnect = new Command(obj => StartWiFiConn(), true)); }
        }

        public Command StateWiFiConnect
        {
            get { return stateWiFiConnect ?? (stateWiFiConnect = new Command(obj => StateWiFiConn(), true)); }
        }

        public Command СorrectUserSelection
        {
            get { return correctUserSelection ?? (correctUserSelection = new Command(obj => CorrectUSelection(), true)); }
        }

        public Command GetWiFiList
        {
            get { return getWiFiList ?? (getWiFiList = new Command(obj => LoadWiFiNetworks(), true)); }
        }

        public Command MSstat
        {
            get { return msStat ?? (msStat = new Command(lostFocus => PollingRefreshCommand((bool?)lostFocus), true)); }
        }

        public Command PartStat
        {
            get { return partStat ?? (partStat = new Command(lostFocus => GetPartState((bool?)lostFocus), true)); }
        }

        public Command LoopStat
        {
            get { return loopStat ?? (loopStat = new Command(lostFocus => Input((bool?)lostFocus), true)); }
        }

        public Command WrlsStat
        {
            get { return wrlsStat ?? (wrlsStat = new Command(lostFocus => WrlsMasterSearcherPolling((bool?)lostFocus), true)); }
        }

        public Command WrlsStatGroup
        {
            get { return wrlsStatGroup ?? (wrlsStatGroup = new Command(obj => { }, true)); }
        }

        /// <summary>
        /// The parameter goes through byte.Parse, so it must be a decimal string from 0 to 255.
        /// Other text throws FormatException, a larger number throws OverflowException, and null
        /// throws ArgumentNullException.
        /// </summary>
        public Command LadogaArm
        {
            get { return ladogaArm ?? (ladogaArm = new Command(n => Time(byte.Parse((string)n)), true)); }
        }

        public Command PartArm
        {
            // Partition arm, lock and unlock parse their parameter the same way as LadogaArm.
            get { return partArm ?? (partArm = new Command(n => PartArmPartition_Execute(byte.Parse((string)n)), true)); }
        }

        public Command PartLock
        {
            get { return partLock ?? (partLock = new Command(n => PartLockPartition_Execute(byte.Parse((string)n)), true)); }
        }

        public Command PartUnlock
        {
            get { return partUnlock ?? (partUnlock = new Command(n => PartUnLockPartition_Execute(byte.Parse((string)n)), true)); }
        }

        /// <summary>
        /// The handlers from here on take the raw command parameter themselves.
        /// </summary>
        public Command ObjLock
        {
            get { return objLock ?? (objLock = new Command(PartLockObject_Execute, true)); }
        }

        public Command ObjUnlock
        {
            get { return objUnlock ?? (objUnlock = new Command(PartUnLockObject_Execute, true)); }
        }

        public Command PartDisarm
        {
            get { return partDisarm ?? (partDisarm = new Command(PartDisarmPartition_Execute, true)); }
        }

        public Command PartClearAlarm
        {
            get { return partClearAlarm ?? (partClearAlarm = new Command(PartClearPartitionAlarms_Execute, true)); }
        }

        public Command PartClearFireAlarm
        {
            get { return partClearFireAlarm ?? (partClearFireAlarm = new Command(PartClearPartitionFireAlarms_Execute, true)); }
        }

        public Command PartClearTechAlarm
        {
            get { return partClearTechAlarm ?? (partClearTechAlarm = new Command(obj => ClearTechAlarms(), true)); }
        }

        public Command PartClearAllAlarm
        {
            get { return partClearAllAlarm ?? (partClearAllAlarm = new Command(obj => ClearAllPartitionAlarms(), true)); }
        }

        public Command ZoneExclude
        {
            get { return zoneExclude ?? (zoneExclude = new Command(ZoneExcludeFromSecurityMonitoringCommand_Execute, true)); }
        }

        public Command ZoneInclude
        {
            get { return zoneInclude ?? (zoneInclude = new Command(ZoneIcludeInSecurityMonitoringCommand_Execute, true)); }
        }

        public Command ZoneCancelAlert
        {
            get { return zoneCancelAlert ?? (zoneCancelAlert = new Command(ZoneCancelZoneAlert_Execute, true)); }
        }

        public Command ZoneStat
        {
            get { return zoneStat ?? (zoneStat = new Command(lostFocus => SelectedZone_State((bool?)lostFocus), true)); }
        }

        public Command OutTest
        {
            get { return outTest ?? (outTest = new Command(obj => IdkOutDefaultOn(), true)); }
        }

        public Command OutOn
        {
            get { return outOn ?? (outOn = new Command(obj => GetOutStatus(true), true)); }
        }

        public Command OutOff
        {
            get { return outOff ?? (outOff = new Command(obj => GetOutStatus(false), true)); }
        }

        public Command OutAllStat
        {
            get { return outAllStat ?? (outAllStat = new Command(obj => ShowOutStatusWindow(), true)); }
        }

        public Command OutStat
        {
            get { return outStat ?? (outStat = new Command(lostFocus => OutLoaded((bool?)lostFocus), true)); }
        }

        public Command About
        {
            get { return about ?? (about = new Command(OpenWindowAbout, true)); }
        }

        public Command Update
        {
            get { return update ?? (update = new Command(OpenWindowUpdate, true)); }
        }

        public Command ChangeUser
        {
            get { return changeUser ?? (changeUser = new Command(obj => ChangeUserAccount(), true)); }
        }

        public Command TieDialog
        {
            get { return tieDialog ?? (tieDialog = new Command(TieDlg, true)); }
        }

        public Command WriteSmart
        {
            // WriteSmart passes true and WriteSmartSilent passes false to the same
            // WriteConfiguration.
            get { return writeSmart ?? (writeSmart = new Command(obj => WriteConfiguration(true), true)); }
        }

        public Command WriteSmartSilent
        {
            get { return writeSmartSilent ?? (writeSmartSilent = new Command(obj => WriteConfiguration(false), true)); }
        }

        public Command ReadAllConf
        {
            // This is the same LoadConfiguration the constructor runs when a channel is already
            // known.
            get { return readAllConf ?? (readAllConf = new Command(obj => LoadConfiguration(), true)); }
        }

        public Command VerifyConf
        {
            get { return verifyConf ?? (verifyConf = new Command(obj => VerifyConfiguration(true), true)); }
        }

        public Command OpenDataBaseEditor
        {
            get { return openDataBaseEditor ?? (openDataBaseEditor = new Command(OpenWindowDataBaseEditor, true)); }
        }

        public Command CancelOperation
        {
            get { return cancelOperation ?? (cancelOperation = new Command(obj => CancelAsyncOperation(), true)); }
        }

        public Command ExtendedProperties
        {
            get { return extendedProperties ?? (extendedProperties = new Command(obj => ExtendedConf(), true)); }
        }

        public Command WrlsCreate
        {
            // The parameter is unboxed to int, so it must be a boxed int; a string passed from
            // markup throws InvalidCastException.
            get { return wrlsCreate ?? (wrlsCreate = new Command(newSysType => SetWirelessClick((int)newSysType), true)); }
        }

        public Command WrlsMasterVersion
        {
            get { return wrlsMasterVersion ?? (wrlsMasterVersion = new Command(obj => ReadCurrentModuleDescriptionAsync(0), true)); }
        }

        public Command EditMaster
        {
            get { return editMaster ?? (editMaster = new Command(obj => WrlsEditMaster(), true)); }
        }

        public Command MasterProp
        {
            get { return masterProp ?? (masterProp = new Command(obj => WrlsPropertiesMaster(), true)); }
        }

        public Command WSaveNet
        {
            get { return wSaveNet ?? (wSaveNet = new Command(obj => RegistratorStart(), true)); }
        }

        public Command WGetNet
        {
            get { return wGetNet ?? (wGetNet = new Command(obj => RegistratorDelAll(), true)); }
        }

        public Command WSetNet
        {
            get { return wSetNet ?? (wSetNet = new Command(obj => RegistratorBackupSave(), true)); }
        }

        public Command WApplyNet
        {
            get { return wApplyNet ?? (wApplyNet = new Command(obj => RegistratorBackupLoad(), true)); }
        }

        public Command DelWrlsMaster
        {
            get { return delWrlsMaster ?? (delWrlsMaster = new Command(obj => WrlsDelMaster(), true)); }
        }

        public Command ReplaceSens
        {
            get { return replaceSens ?? (replaceSens = new Command(obj => WrlsSensReplace(), true)); }
        }

        public Command AddWrlsMaster
        {
            get { return addWrlsMaster ?? (addWrlsMaster = new Command(obj => WrlsAddMaster(), true)); }
        }

        public Command AddSens
        {
            get { return addSens ?? (addSens = new Command(obj => AddMasterSens(), true)); }
        }

        public Command AddUserSens
        {
            // Calls AddMasterSens with the arguments false and true instead of the defaults used
            // by AddSens.
            get { return addUserSens ?? (addUserSens = new Command(obj => AddMasterSens(false, true), true)); }
        }

        public Command DelSens
        {
            // ManufactInd is cast to ModelRaw.WirelessType before it is passed on, along with
            // true.
            get { return delSens ?? (delSens = new Command(obj => WrlsDelSensorAsync((ModelRaw.WirelessType)Wireless.ManufactInd, true), true)); }
        }

        public Command DelAllSens
        {
            get { return delAllSens ?? (delAllSens = new Command(obj => ClearAllRequest(), true)); }
        }

        public Command СhangeRetranslator
        {
            // Passes 0 when no sensor is selected: a null SelectedWrlsSens gives a null ID, which
            // ?? turns into 0.
            get { return сhangeRetranslator ?? (сhangeRetranslator = new Command(obj => WrlsMoveSensToRetranslatorAsync(Wireless.SelectedWrlsSens?.ID ?? 0), true)); }
        }

        public Command Jump
        {
            get { return jump ?? (jump = new Command(obj => JumpFromZone(), true)); }
        }

        public Command RemoveSensLinks
        {
            get { return removeSensLinks ?? (removeSensLinks = new Command(obj => RemoveSensLinksCom(), true)); }
        }

        public Command AddSensToZone
        {
            get { return addSensToZone ?? (addSensToZone = new Command(AddSensToZoneCom, true)); }
        }

        public Command DelSensFromZone
        {
            get { return delSensFromZone ?? (delSensFromZone = new Command(obj => DelSensFromZoneCom(), true)); }
        }

        public Command AddKey
        {
            get { return addKey ?? (addKey = new Command(obj => AddNewKey(), true)); }
        }

        public Command AddPassword
        {
            get { return addPassword ?? (addPassword = new Command(obj => AddPasswordTM(), true)); }
        }

        public Command CalibrateSingle
        {
            get { return calibrateSingle ?? (calibrateSingle = new Command(obj => Calibrate(), true)); }
        }

        public Command Calculator
        {
            get { return calculator ?? (calculator = new Command(OpenCalculator, true)); }
        }

        public Command Threshold
        {
            get { return threshold ?? (threshold = new Command(OpenThresholds, true)); }
        }

        public Command FirmwareUpdate
        {
            get { return firmwareUpdate ?? (firmwareUpdate = new Command(OpenFirmwareUpdater, true)); }
        }

        public Command CloseFUpdate
        {
            get { return closeFUpdate ?? (closeFUpdate = new Command(CloseFirmwareUpdater, true)); }
        }

        #endregion
    }
}
