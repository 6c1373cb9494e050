/*
 * Builds the default, empty configuration model for one device. Each method creates one object or
 * collection, fills it to a CurrentDevice limit, numbers the items from "1" and preselects a first
 * option. The device type given to the constructor decides which channel names PrimaryChannels
 * offers. Option lists built once per call are shared by reference among all items of that call.
 * Nested collections are built anew for each item by calling the other creators, so item counts
 * multiply down the nesting.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Fiber.ModelRaw;
using Fiber.Service;

namespace Fiber.Model
{
    /// <summary>
    /// Holds only the device type, and each creator builds new top-level objects on every call.
    /// </summary>
    public class InstanceCreators
    {
        private readonly DeviceType device;

        public InstanceCreators(DeviceType device)
        {
            this.device = device;
        }

        #region Беспроводное управление

        /// <summary>
        /// Creates wireless settings with empty master, sensor and repeater collections and
        /// manufacturer index 0. NoSensor is a placeholder whose TitleInd is "Нет" and whose
        /// SensType is empty.
        /// </summary>
        public Wrls WrlsCreator()
        {
            var wrls = new Wrls
            {
                ManufactItems = EnumHelper.StringsFromEnum<WirelessType>(),
                ManufactInd = 0,
                Master = new WrlsMaster
                {
                    WrlsMasterCollection = WrlsMasterCollectionCreator()
                },
                WrlsSensCollection = WrlsSensCollectionCreator(),
                RetranslatorCollection = WrlsRetrCollectionCreator(),
                NoSensor = new WrlsSensItem
                {
                    SensType = "",
                    TitleInd = "Нет"
                }
            };
            // The selected master and sensor are fresh objects that belong to neither empty
            // collection. They are assigned after the initializer because Master must exist first.
            wrls.Master.SelectedWrlsMaster = new WrlsMasterItem();
            wrls.SelectedWrlsSens = new WrlsSensItem();
            return wrls;
        }

        #endregion

        #region WiFi

        /// <summary>
        /// Returns a WiFiItem holding only its own default values.
        /// </summary>
        public WiFiItem WifiCreator()
        {
            var wifi = new WiFiItem();
            return wifi;
        }

        #endregion

        #region Беспроводные МВ

        /// <summary>
        /// Returns an empty collection for WrlsCreator to place in the master.
        /// </summary>
        private ItemObservableCollection<WrlsMasterItem> WrlsMasterCollectionCreator()
        {
            var wrlsMas = new ItemObservableCollection<WrlsMasterItem>();
            return wrlsMas;
        }

        #endregion

        #region Беспроводные СВ

        /// <summary>
        /// Public, so it can be called apart from WrlsCreator; returns an empty collection.
        /// </summary>
        public ItemObservableCollection<WrlsSensItem> WrlsSensCollectionCreator()
        {
            var wrlsSens = new ItemObservableCollection<WrlsSensItem>();
            return wrlsSens;
        }

        #endregion

        #region Ретрансляторы

        /// <summary>
        /// Repeaters use the WrlsSensItem row type too, but in their own empty collection.
        /// </summary>
        public ItemObservableCollection<WrlsSensItem> WrlsRetrCollectionCreator()
        {
            var wrlsRetrs = new ItemObservableCollection<WrlsSensItem>();
            return wrlsRetrs;
        }

        #endregion

        #region Выбранный режим работы (Основной канал связи)

        /// <summary>
        /// Chooses primary channel names by device type. The three Eth models get None, GPRS, WiFi
        /// and Ethernet, and the three other listed models get None, GPRS and WiFi. Any other type
        /// gets None, GPRS and Ethernet. For example, OP4GsmCompactEth yields four names. Callers
        /// take element 0 as the initial choice, so the list must not be empty.
        /// </summary>
        private ObservableCollection<string> PrimaryChannels(DeviceType deviceType)
        {
            switch (deviceType)
            {
                case DeviceType.OP4Gsm:
                    return EnumHelper.StringsFromEnumPick<InterfaceType>(
                        InterfaceType.NoneInterface,
                        InterfaceType.GPRSInterface,
                        InterfaceType.WIFIInterface);
                case DeviceType.OP4GsmEth:
                    return EnumHelper.StringsFromEnumPick<InterfaceType>(
                        InterfaceType.NoneInterface,
                        InterfaceType.GPRSInterface,
                        InterfaceType.WIFIInterface,
                        InterfaceType.EthernetInterface);
                case DeviceType.OP4GsmV2:
                    return EnumHelper.StringsFromEnumPick<InterfaceType>(
                        InterfaceType.NoneInterface,
                        InterfaceType.GPRSInterface,
                        InterfaceType.WIFIInterface);
                case DeviceType.OP4GsmV2Eth:
                    return EnumHelper.StringsFromEnumPick<InterfaceType>(
                        InterfaceType.NoneInterface,
                        InterfaceType.GPRSInterface,
                        InterfaceType.WIFIInterface,
                        InterfaceType.EthernetInterface);
                case DeviceType.OP4GsmCompact:
                    return EnumHelper.StringsFromEnumPick<InterfaceType>(
                        InterfaceType.NoneInterface,
                        InterfaceType.GPRSInterface,
                        InterfaceType.WIFIInterface
                    );
                case DeviceType.OP4GsmCompactEth:
                    return EnumHelper.StringsFromEnumPick<InterfaceType>(
                        InterfaceType.NoneInterface,
                        InterfaceType.GPRSInterface,
                        InterfaceType.WIFIInterface,
                        InterfaceType.EthernetInterface);
                // Any device type without its own case falls here and is offered no WiFi.
                default:
                    return EnumHelper.StringsFromEnumPick<InterfaceType>(
                        InterfaceType.NoneInterface,
                        InterfaceType.GPRSInterface,
                        InterfaceType.EthernetInterface);
            }
        }

        #endregion

        #region Доступные каналы передачи (Резервный канал связи)

        /// <summary>
        /// Both listed cases and the fallback return None and SMS, so the result does not depend on
        /// the device type.
        /// </summary>
        private ObservableCollection<string> SecondaryChannels(DeviceType deviceType)
        {
            switch (deviceType)
            {
                
                case DeviceType.OP4Gsm:
                    return EnumHelper.StringsFromEnumPick<InterfaceType>(
                        InterfaceType.NoneInterface,
                        InterfaceType.SMSInterface
                    );
                case DeviceType.OP4GsmEth:
                    return EnumHelper.StringsFromEnumPick<InterfaceType>(
                        InterfaceType.NoneInterface,
                        InterfaceType.SMSInterface
                    );
            }
            return EnumHelper.StringsFromEnumPick<InterfaceType>(
                InterfaceType.NoneInterface,
                InterfaceType.SMSInterface
            );
        }

        #endregion

        #region Основной пульт

        /// <summary>
        /// Both channel slots share one protocol list and one primary channel list, which comes
        /// from the constructor's device. Each slot starts on element 0.
        /// </summary>
        public RemoteItem SelectedRemoteCreator()
        {
            var protocols = EnumHelper.StringsFromEnum<NetProtocol>();
            var primaryChannels = PrimaryChannels(device);
            var selectedRemote = new RemoteItem
            {
                ConnectType1Items = protocols,

                InfType1Items = primaryChannels,

                InfType1Item = primaryChannels[0],

                ConnectType2Items = protocols,

                InfType2Items = primaryChannels,

                InfType2Item = primaryChannels[0]

            };
            return selectedRemote;
        }

        #endregion

        #region Пульт 2

        /// <summary>
        /// Same layout as SelectedRemoteCreator plus the ModeRs485 choices; both slots use one
        /// PrimaryChannels result.
        /// </summary>
        public OtherItem SelectedOtherCreator()
        {

            var protocols = EnumHelper.StringsFromEnum<NetProtocol>();
            var primaryChannels = PrimaryChannels(device);
            var selectedRemote = new OtherItem
            {
                TypeRs485Items = EnumHelper.StringsFromEnum<ModeRs485>(),

                ConnectType1Items = protocols,

                InfType1Items = primaryChannels,

                InfType1Item = primaryChannels[0],

                ConnectType2Items = protocols,

                InfType2Items = primaryChannels,

                InfType2Item = primaryChannels[0]

            };
            return selectedRemote;
        }

        #endregion

        #region Выходы

        /// <summary>
        /// Creates CurrentDevice.MaxLocalOut outputs. The presets are read once per call and the
        /// same list goes to every output, while each output gets its own function collection.
        /// </summary>
        public ItemObservableCollection<OutItem> OutCollectionCreator()
        {
            var outCollection = new ItemObservableCollection<OutItem>();
            // The file is read through this object on every call of the creator.
            var publicOutSettings = new OutPresetsXMLSettings("OutputSettings.xml", true);
            var presetItemCollection = publicOutSettings.GetPresetsList();

            for (int i = 0; i < CurrentDevice.MaxLocalOut; i++)
            {
                // Each output starts with empty location lists, an empty first location, second
                // location index 0 and its own state object.
                outCollection.Add(new OutItem
                {
                    TitleInd = (i + 1).ToString(),

                    PresetOutItems = presetItemCollection,

                    FuncOutCollection = FunOutCollectionCreator(),

                    MaximumParts = CurrentDevice.MaxPart,

                    LocationFirstItems = new ObservableCollection<Out.OutLocItem>(),

                    LocationFirstItem = "",

                    LocationSecondItems = new ObservableCollection<string>(),

                    LocationSecondIndex = 0,

                    State = new OutStateItem()

                });
                // Needs the item already added and a non-empty function collection. With
                // MaxFunctOutputs of 0, index 0 does not exist and the assignment fails.
                outCollection[i].SelectedFuncOut = outCollection[i].FuncOutCollection[0];
            }
            return outCollection;
        }

        #endregion

        #region Функции выхода

        /// <summary>
        /// Creates CurrentDevice.MaxFunctOutputs functions; one event name list is built and shared
        /// by all of them.
        /// </summary>
        public ItemObservableCollection<FuncOutItem> FunOutCollectionCreator()
        {
            var funOutCollection = new ItemObservableCollection<FuncOutItem>();
            var events = EnumHelper.StringsFromEnum<OutEvents>();
            for (int i = 0; i < CurrentDevice.MaxFunctOutputs; i++)
            {
                funOutCollection.Add(new FuncOutItem
                {
                    TitleInd = (i + 1).ToString(),
                    EventOutItems = events
                });
            }
            return funOutCollection;
        }

        #endregion

        #region ШС

        /// <summary>
        /// Creates CurrentDevice.MaxLocalLoops loops that share the same option lists and the same
        /// workspace control. A change to one shared list instance therefore shows in every loop.
        /// </summary>
        public ItemObservableCollection<ShItem> ShCollectionCreator(UserControl shControl)
        {
            var shCollection = new ItemObservableCollection<ShItem>();
            var loopTypeCollection = EnumHelper.StringsFromEnum<LoopType>();
            var doubPreTypes = EnumHelper.StringsFromEnum<LoopPreTypeDoubl>();
            var doublePureScheme = EnumHelper.StringsFromEnum<LoopDoubleScheme>();
            // Each resistor list is built from E24 with the two members given; only r0 also gets a
            // leading "Нет" entry.
            var r0 = EnumHelper.StringsFromEnum<E24>(E24.R7k5, E24.R10k0);
            var r1 = EnumHelper.StringsFromEnum<E24>(E24.R5k6, E24.R9k1);
            var r2 = EnumHelper.StringsFromEnum<E24>(E24.R3k6, E24.R5k6);
            // After the insert, r0[1] is the first entry from the E24 call. In r1, which has no
            // insert, index 1 is the second entry.
            r0.Insert(0,"Нет");
            

            for (int i = 0; i < CurrentDevice.MaxLocalLoops; i++)
            {
                // Type and pretype start at index 0 and RInd at 1. R2 gets a list and a manual
                // value but no selected item.
                shCollection.Add(new ShItem
                {
                    TitleInd = (i + 1).ToString(),

                    ShTypeItems = loopTypeCollection,

                    ShTypeInd = 0,

                    ShPreTypeItems = doubPreTypes,

                    ShPreTypeInd = 0,

                    ShWorkspace = shControl,

                    LoopSchItems = doublePureScheme,

                    R0Items = r0,

                    R0Item = r0[1],

                    R0Hand = 8200,

                    R1Items = r1,

                    R1Item = r1[1],

                    R1Hand = 6200,

                    R2Items = r2,

                    R2Hand = 3900,

                    RInd = 1,

                    State = new ShStateItem()
                });
            }
            return shCollection;
        }

        #endregion

        #region Модули

        /// <summary>
        /// Creates CurrentDevice.MaxMod modules. Only the first starts active with type index 0;
        /// every later one is inactive with type index 1.
        /// </summary>
        public ItemObservableCollection<ModItem> ModCollectionCreator()
        {
            var modCollection = new ItemObservableCollection<ModItem>();
            var modTypeCollection = EnumHelper.StringsFromEnum<ModuleType>();
            for (int i = 0; i < CurrentDevice.MaxMod; i++)
            {
                var modState = i == 0 ? 0 : 1;
                var canActivate = i == 0;
                var nowModule = new ModItem
                {
                    Active = canActivate,

                    TitleInd = (i + 1).ToString(),

                    TypeModItems = modTypeCollection,

                    Config = new ModConfig(),

                    Description = "",

                    ModTypeInd = modState,

                    Tech = new ModTechItem(),

                    Inf = new InfItem(),

                    ModulTechItems = new ObservableCollection<CTechnoParamRecord>()


                };
                // SetMod runs after the initializer, so it sees the final Active and ModTypeInd
                // values. It runs before Add, so the module is complete when it enters the
                // collection.
                nowModule.SetMod();
                modCollection.Add(nowModule);
            }
            return modCollection;
        }

        #endregion

        #region Мастер-станции

        /// <summary>
        /// Creates CurrentDevice.MaxMS MS entries offering only the None and Planar protocols and
        /// starting on element 0. Each entry gets its own interface collections and event grid.
        /// </summary>
        public ItemObservableCollection<MSItem> MSCollectionCreator()
        {
            var ms = new ItemObservableCollection<MSItem>();
            var items = EnumHelper.StringsFromEnumPick<ProtoType>(ProtoType.NoneProto, ProtoType.PlanarProto);
            for (int i = 0; i < CurrentDevice.MaxMS; i++)
            {
                ms.Add(new MSItem
                {
                    TitleInd = (i + 1).ToString(),

                    ProtocolTypeItems = items,

                    ProtocolTypeItem = items[0],

                    InterfaceFirstMSCollection = InterfaceFirstMSCollectionCreator(),

                    InterfaceSecondMSCollection = InterfaceSecondMSCollectionCreator(),

                    MSDataGridCollection = MSDataGridCollectionCreator(),

                    State = new MSStateItem
                    {
                       IFItems = new ObservableCollection<MSStateGridItem>()
                    }
                   

                });
                // Both selections point to element 0 of the entry's own collections. With
                // MaxInterfacesMS below 2 those collections are empty and the indexing fails.
                ms[i].SelectedInterfaceFirstMS = ms[i].InterfaceFirstMSCollection[0];
                ms[i].SelectedInterfaceSecondMS = ms[i].InterfaceSecondMSCollection[0];
            }
            return ms;
        }

        #region Список доступных  каналов 1 МС

        /// <summary>
        /// Creates MaxInterfacesMS/2 entries using integer division, so 5 gives 2. All entries
        /// share one primary channel list and start on its element 0.
        /// </summary>
        public ItemObservableCollection<InterfaceMSItem> InterfaceFirstMSCollectionCreator()
        {
            var interfaceMSCollection = new ItemObservableCollection<InterfaceMSItem>();
            var channels = PrimaryChannels(device);
            for (int i = 0; i < CurrentDevice.MaxInterfacesMS/2; i++)
            {
                interfaceMSCollection.Add(new InterfaceMSItem
                {
                    TitleInd = (i + 1).ToString(),
                    IfMSTypeItems = channels,
                    IfMSTypeItem = channels[0]
                });
            }
            return interfaceMSCollection;
        }

        #endregion

        #region Список доступных каналов 2 МС

        /// <summary>
        /// Mirrors the first list but uses SecondaryChannels, so each entry offers None and SMS.
        /// </summary>
        public ItemObservableCollection<InterfaceMSItem> InterfaceSecondMSCollectionCreator()
        {
            var interfaceMSCollection = new ItemObservableCollection<InterfaceMSItem>();
            var channel = SecondaryChannels(device);
            for (int i = 0; i < CurrentDevice.MaxInterfacesMS/2; i++)
            {
                interfaceMSCollection.Add(new InterfaceMSItem
                {
                    TitleInd = (i + 1).ToString(),
                    IfMSTypeItems = channel,
                    IfMSTypeItem = channel[0]
                });
            }
            return interfaceMSCollection;
        }

        #endregion

        #region Датагрид

        /// <summary>
        /// Creates one row per InternalSecEvents value, in Enum.GetValues order, with both sections
        /// enabled.
        /// </summary>
        public ItemObservableCollection<MSDataGrid> MSDataGridCollectionCreator()
        {
            var msSetting = new ItemObservableCollection<MSDataGrid>();
            foreach (InternalSecEvents item in InternalSecEvents.GetValues(typeof(InternalSecEvents)))
            {
                // The description is split by position: the characters from index 3 on become Mes,
                // and the first two become the group number. A description "12 Text" gives Mes
                // "Text" and EventGroup 12. A description shorter than three characters makes
                // Substring throw.
                var str = EnumHelper.Description(item).Substring(3);
                var num = EnumHelper.Description(item).Substring(0, 2);
                // If the two characters are not a number, TryParse leaves a at 0 and the row gets
                // group 0.
                int.TryParse(num, out int a);
                msSetting.Add(new MSDataGrid
                {
                    EventId = (int) item,
                    Mes = str,
                    FirstSection = true,
                    SecondSection = true,
                    EventGroup = a

                });
            }
            return msSetting;
        }

        #endregion

        #endregion

        #region Пульты

        /// <summary>
        /// Creates CurrentDevice.MaxPult pult entries offering SKS10 and SKS10R, each starting on
        /// the SKS10 description.
        /// </summary>
        public ItemObservableCollection<PultItem> PultCollectionCreator()
        {
            var pultCollection = new ItemObservableCollection<PultItem>();
            var pultType = EnumHelper.StringsFromEnumPick<PultType>(PultType.PultTypeSKS10, PultType.PultTypeSKS10R);
            for (int i = 0; i < CurrentDevice.MaxPult; i++)
            {
                pultCollection.Add(new PultItem
                {
                    TitleInd = (i + 1).ToString(),

                    TypePultItems = pultType,

                    TypePultItem = EnumHelper.Description(PultType.PultTypeSKS10),

                    Inf = new InfItem(),

                    MaximumParts = CurrentDevice.MaxPart

                });

            }
            // Sets the first entry to the same description it got in the loop. With MaxPult of 0
            // the collection is empty and this indexing fails.
            pultCollection[0].TypePultItem = EnumHelper.Description(PultType.PultTypeSKS10);
            return pultCollection;
        }

        #endregion

        #region Разделы

        /// <summary>
        /// Creates CurrentDevice.MaxPart parts, each with an impact list for the other parts and
        /// its own type-on tree.
        /// </summary>
        public ItemObservableCollection<PartItem> PartCollectionCreator()
        {
            var partCollection = new ItemObservableCollection<PartItem>();
            for (int i = 0; i < CurrentDevice.MaxPart; i++)
            {
                partCollection.Add(new PartItem
                {
                    TitleInd = (i + 1).ToString(),
                    LoopImpactCollection = LoopImpactCollectionCreator(i),
                    PartTypeOnCollection = PartTypeOnCollectionCreator(),
                    Description = "",
                    State = new PartStateItem
                    {
                        GridStateItems = new ObservableCollection<PartStateGridItem>()
                    }
                });
            }
            return partCollection;
        }

        /// <summary>
        /// Lists every part except currPart and keeps the original 1-based numbers as titles. With
        /// MaxPart 4 and currPart 1, the titles are "1", "3" and "4". A currPart outside
        /// 0..MaxPart-1 excludes nothing.
        /// </summary>
        public ItemObservableCollection<PartDataGridImpact> LoopImpactCollectionCreator(int currPart)
        {
            var loopImpCollection = new ItemObservableCollection<PartDataGridImpact>();
            for (int i = 0; i < CurrentDevice.MaxPart; i++)
            {
                if (i == currPart) continue;
                loopImpCollection.Add(new PartDataGridImpact
                {
                    Title = (i + 1).ToString(),
                    Arming = false,
                    Disarming = false
                });
            }
            return loopImpCollection;
        }

        /// <summary>
        /// Each of the MaxTypeON entries gets a full zone list, so one part holds MaxTypeON ×
        /// MaxZone rows; 4 and 64 give 256.
        /// </summary>
        public ItemObservableCollection<PartTypeOnItem> PartTypeOnCollectionCreator()
        {
            var partTypeOnCollection = new ItemObservableCollection<PartTypeOnItem>();
            for (int i = 0; i < CurrentDevice.MaxTypeON; i++)
            {
                partTypeOnCollection.Add(new PartTypeOnItem
                {
                    TitleInd = (i + 1).ToString(),
                    LoopTypeONCollection = LoopTypeONCollectionCreator()
                });
            }
            return partTypeOnCollection;
        }

        /// <summary>
        /// Every zone row starts with all flags false and the entry delay check box hidden.
        /// </summary>
        public ItemObservableCollection<PartDataGridTypeON> LoopTypeONCollectionCreator()
        {
            var loopTypeONCollection = new ItemObservableCollection<PartDataGridTypeON>();
            for (int i = 0; i < CurrentDevice.MaxZone; i++)
            {
                loopTypeONCollection.Add(new PartDataGridTypeON
                {
                    Title = (i + 1).ToString(),
                    Exclusion = false,
                    EntryDelay = false,
                    ExitDelay = false,
                    EntryDelayCheckIsVisible = Visibility.Hidden
                });
            }
            return loopTypeONCollection;
        }

        #endregion

        #region Пользователи

        /// <summary>
        /// Creates MaxUsers - 1 users titled "1" to MaxUsers - 1; a MaxUsers of 0 or 1 gives an
        /// empty collection. NoItem is both the only sensor choice and the selected sensor, so the
        /// selection matches the list entry by reference.
        /// </summary>
        public ItemObservableCollection<UserItem> UserCollectionCreator(WrlsSensItem NoItem)
        {
            var userCollection = new ItemObservableCollection<UserItem>();
            var levelAccessCollection = EnumHelper.StringsFromEnum<LevelAccessView>();
            for (int i = 0; i < CurrentDevice.MaxUsers - 1; i++)
            {
                {
                    userCollection.Add(new UserItem
                    {
                        TitleInd = (i + 1).ToString(),
                        LevelAccessItems = levelAccessCollection,
                        MaximumParts = CurrentDevice.MaxPart,
                        PartTypeOnCollection = UserPartTypeOnCollectionCreator(),
                        SensIndItems = new ObservableCollection<WrlsSensItem>() { NoItem },
                        SensIndItem = NoItem,
                    });
                }

            }
            return userCollection;
        }

        /// <summary>
        /// Gives each user MaxPart entries, each holding its own MaxTypeON type-on items.
        /// </summary>
        public ItemObservableCollection<UserPartTypeOnItem> UserPartTypeOnCollectionCreator()
        {
            var userPartTypeOnCollection = new ItemObservableCollection<UserPartTypeOnItem>();
            for (int i = 0; i < CurrentDevice.MaxPart; i++)
            {
                userPartTypeOnCollection.Add(new UserPartTypeOnItem
                {
                    TitleInd = (i + 1).ToString(),
                    TypeOnCollection = TypeOnCollectionCreator()
                });
            }
            return userPartTypeOnCollection;
        }

        public ItemObservableCollection<TypeOnItem> TypeOnCollectionCreator()
        {
            var typeOnCollection = new ItemObservableCollection<TypeOnItem>();
            for (int i = 0; i < CurrentDevice.MaxTypeON; i++)
            {
                typeOnCollection.Add(new TypeOnItem
                {
                    TitleInd = (i + 1).ToString()
                });
            }
            return typeOnCollection;
        }

        #endregion

        #region Виртуальные реле

        /// <summary>
        /// One entry per part, with empty zone and output collections.
        /// </summary>
        public ItemObservableCollection<VirtualPartItem> PartVirtualCollectionCreator()
        {
            var virtualPartCollection = new ItemObservableCollection<VirtualPartItem>();
            for (int i = 0; i < CurrentDevice.MaxPart; i++)
            {
                virtualPartCollection.Add(new VirtualPartItem
                {
                    TitleInd = (i + 1).ToString(),
                    VirtualZoneCollection = new ItemObservableCollection<VirtualItem>(),
                    VirtualOutCollection = new ItemObservableCollection<VirtualItem>()
                });
            }
            return virtualPartCollection;
        }

        #endregion

        #region Тревожная сигнализация

        /// <summary>
        /// Starts with an entry "Все" at index 0. Part k therefore sits at index k, and the
        /// collection holds MaxPart + 1 items.
        /// </summary>
        public ItemObservableCollection<SortPartItem> SortPartCollectionCreator()
        {
            var sortPartCollection = new ItemObservableCollection<SortPartItem>(){new SortPartItem {
                TitleInd = "Все"
            }};
            for (int i = 0; i < CurrentDevice.MaxPart; i++)
            {
                sortPartCollection.Add(new SortPartItem
                {
                    TitleInd = (i + 1).ToString()
                });
            }
            return sortPartCollection;
        }

        #endregion

        #region Зоны

        /// <summary>
        /// Creates CurrentDevice.MaxZone zones that share one zone type list. Each zone gets an
        /// empty pretype list, an empty state grid and its own loop collection.
        /// </summary>
        public ItemObservableCollection<ZoneItem> ZoneCollectionCreator()
        {
            var zoneCollection = new ItemObservableCollection<ZoneItem>();
            var zoneTypeRetrans = EnumHelper.StringsFromEnum<ZoneType>();
            for (int i = 0; i < CurrentDevice.MaxZone; i++)
            {
                zoneCollection.Add(new ZoneItem()
                {
                    TitleInd = (i + 1).ToString(),
                    ZoneTypeItems = zoneTypeRetrans,
                    ZonePreTypeItems = new ObservableCollection<string>(),
                    ZoneLoopCollection = ZoneLoopCollectionCreator(i),
                    State = new ZoneStateItem { ZoneStateGridItems = new ObservableCollection<ZoneStateGridItem>() }

                });
            }
            return zoneCollection;
        }

        /// <summary>
        /// Creates MaxLoopsInZone loops offering the TypeLoop names built from Passiv and Wireless,
        /// each starting on element 0 with no loop number chosen. CurrentZoneInd records the owning
        /// zone's zero-based index.
        /// </summary>
        public ItemObservableCollection<ZoneLoopItem> ZoneLoopCollectionCreator(int zoneInd)
        {
            var zoneLoopCollection = new ItemObservableCollection<ZoneLoopItem>();
            var zoneTypeLoopCollection = EnumHelper.StringsFromEnum<TypeLoop>(TypeLoop.Passiv, TypeLoop.Wireless);
            for (int i = 0; i < CurrentDevice.MaxLoopsInZone; i++)
            {
                zoneLoopCollection.Add(new ZoneLoopItem
                {
                    TitleInd = (i + 1).ToString(),
                    ZoneTypeLoopItems = zoneTypeLoopCollection,
                    ZoneTypeLoopItem = zoneTypeLoopCollection[0],
                    ZoneNumLoopItems = new ObservableCollection<string>(),
                    ZoneNumLoopItem = "",
                    CurrentZoneInd = zoneInd
                });
            }
            return zoneLoopCollection;
        }

        #endregion

        #region Коллекция блоков

        /// <summary>
        /// Builds the block list from the Blocks enum in Enum.GetValues order. It keeps only the
        /// blocks whose key is found in controls with a non-null control. A missing key makes
        /// TryGetValue set curConrol to null, and Blocks values without a case also stay null, so
        /// both are left out.
        /// </summary>
        public ItemObservableCollection<BlockItem>
            BlockCollectionCreator(Dictionary<string, UserControl> controls)
        {
            var blockCollection = new ItemObservableCollection<BlockItem>();
            foreach (Blocks item in Blocks.GetValues(typeof(Blocks)))
            {
                UserControl curConrol = null;
                switch (item)
                {
                    case Blocks.Eth:
                        controls.TryGetValue("eth", out curConrol);
                        break;
                    case Blocks.Obj:
                        controls.TryGetValue("obj", out curConrol);
                        break;
                    case Blocks.Mod:
                        controls.TryGetValue("mod", out curConrol);
                        break;
                    case Blocks.Pult:
                        controls.TryGetValue("pult", out curConrol);
                        break;
                    case Blocks.Gsm:
                        controls.TryGetValue("gsm", out curConrol);
                        break;
                    case Blocks.Remote:
                        controls.TryGetValue("remote", out curConrol);
                        break;
                    case Blocks.Other:
                        controls.TryGetValue("other", out curConrol);
                        break;
                    case Blocks.Sh:
                        controls.TryGetValue("sh", out curConrol);
                        break;
                    case Blocks.Out:
                        controls.TryGetValue("out", out curConrol);
                        break;
                    case Blocks.Zone:
                        controls.TryGetValue("zone", out curConrol);
                        break;
                    // This block is looked up under the key "user", not "users".
                    case Blocks.Users:
                        controls.TryGetValue("user", out curConrol);
                        break;
                    case Blocks.Part:
                        controls.TryGetValue("part", out curConrol);
                        break;
                    case Blocks.Wrls:
                        controls.TryGetValue("wrls", out curConrol);
                        break;
                    case Blocks.MS:
                        controls.TryGetValue("ms", out curConrol);
                        break;
                    case Blocks.Wifi:
                        controls.TryGetValue("wifi", out curConrol);
                        break;
                }
                if (curConrol != null)
                {
                    // The title comes from the enum value's description, not from the dictionary
                    // key.
                    var title = EnumHelper.Description(item);
                    blockCollection.Add(new BlockItem
                    {
                        Title = title,
                        BlockValue = item,
                        CurControl = curConrol
                    });
                }
            }
            return blockCollection;
        }

        #endregion

        #region Датчики



        /// <summary>
        /// Returns a new collection with no items.
        /// </summary>
        public ItemObservableCollection<ZoneLoopItem> SensorsCollectionCreator()
        {
            return new ItemObservableCollection<ZoneLoopItem>();
        }

        #endregion
    }
}
