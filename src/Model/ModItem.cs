/*
 * Wraps a module's raw configuration record so a WPF view can bind to it. Most properties read and
 * write straight through to Config, turning numbers into display strings and module types into
 * Visibility values. The module type drives behaviour: SetMod fills in the output-name enum and
 * the default loop and output counts for the current type, and GetAmbient reads an output index
 * through that type's enum. IsPult, InternalInOutsEnabled and the visibility properties also
 * branch on the type. Config must be assigned before any member backed by it is used, since none
 * checks it for null. Some setters, such as DevID, DevGateway and the two version setters, do not
 * call OnPropertyChanged.
 */
using Fiber.Service;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Fiber.Model
{
    public class ModItem : ListedItem
    {
        #region Variables

        /// <summary>
        /// Raw record holding the module's stored values. The wrapper properties below keep no
        /// copies of their own, so every change made through them lands in this object.
        /// </summary>
        public Fiber.ModelRaw.ModConfig Config;
        private ICollectionView modulTechItemsView;
        private ObservableCollection<String> typeModItems;
        private ObservableCollection<Fiber.ModelRaw.CTechnoParamRecord> modulTechItems;
        #endregion

        #region Public properties
        public ICollectionView ModulTechItemsView
        {
            get => modulTechItemsView;
            set
            {
                modulTechItemsView = value;
                OnPropertyChanged("ModulTechItemsView");
            }
        }


        public ObservableCollection<string> TypeModItems
        {
            get => typeModItems;
            set
            {
                typeModItems = value;
                OnPropertyChanged("TypeModItems");
            }
        }


        public ObservableCollection<Fiber.ModelRaw.CTechnoParamRecord> ModulTechItems
        {
            get => modulTechItems;
            set
            {
                modulTechItems = value;
                OnPropertyChanged("ModulTechItems");
            }
        }

        /// <summary>
        /// SetMod sets this to the first member (Out1) of the output-name enum matching the module
        /// type. It stays null until SetMod runs on an active module whose type it handles.
        /// </summary>
        public Enum OutNames;

        /// <summary>
        /// Casts the output index to the output-name enum of the current DevType and asks
        /// EnumHelper.Ambient about that member. SKS10R modules use the OutNamesOP3T enum, and any
        /// type not listed returns false. The cast does not check that ind names a defined member,
        /// so an out-of-range index reaches Ambient as an undefined enum value.
        /// </summary>
        public bool GetAmbient(int ind)
        {
            switch (Config.DevType)
            {
                case Fiber.Service.ModuleType.OP4:
                    return Fiber.Service.EnumHelper.Ambient((OutNamesOP4)ind);

                case Fiber.Service.ModuleType.OP16L:
                    return Fiber.Service.EnumHelper.Ambient((OutNamesOP16L)ind);

                case Fiber.Service.ModuleType.SKS10R:
                    return Fiber.Service.EnumHelper.Ambient((OutNamesOP3T)ind);

                case Fiber.Service.ModuleType.SKS100:
                    return Fiber.Service.EnumHelper.Ambient((OutNamesSKS100)ind);

                case Fiber.Service.ModuleType.OP4Ext:
                    return Fiber.Service.EnumHelper.Ambient((OutNamesОП4EXT)ind);

                default:
                    return false;
            }
        }

        /// <summary>
        /// Converts ModTypeInd back to ModuleType through a byte. The result is the type
        /// Config.DevType holds whenever that value fits in a byte.
        /// </summary>
        public Fiber.Service.ModuleType GetMod()
        {
            return (Fiber.Service.ModuleType)(byte)ModTypeInd;
        }

        private object modulTehWorkspace;

        public object ModulTehWorkspace
        {
            get => modulTehWorkspace;
            set
            {
                modulTehWorkspace = value;
                OnPropertyChanged("ModulTehWorkspace");
            }
        }

        /// <summary>
        /// Read and written directly on Config. DevIDStr renders the same value as text on each
        /// read.
        /// </summary>
        public UInt16 DevID { get => Config.DevID; set => Config.DevID = value; }
        public string DevIDStr { get => Config.DevID.ToString(); }

        /// <summary>
        /// Integer view of Config.DevType for index-based bindings. The getter narrows the type to
        /// a byte, and the setter truncates to a byte before casting, so setting 300 stores type
        /// value 44 (300 − 256).
        /// </summary>
        public int ModTypeInd
        {
            get => (byte)Config.DevType;
            set
            {
                Config.DevType = (Fiber.Service.ModuleType)(byte)value;
                OnPropertyChanged("ModTypeInd");
            }
        }

        /// <summary>
        /// Display name of the module type, taken from EnumHelper.Description for Config.DevType.
        /// </summary>
        public string ModTypeName
        {
            get => Service.EnumHelper.Description(Config.DevType);
        }

        public byte DevGateway { get => Config.DevGateway; set => Config.DevGateway = value; }
        /// <summary>
        /// Always reads RS485, whatever DevGateway holds.
        /// </summary>
        public string DevGatewayStr { get => "RS485"; }

        /// <summary>
        /// Setting the loop count calls OnPropertyChanged with the name NumShMod rather than
        /// DevNmbLoop. SetMod writes through this setter.
        /// </summary>
        public byte DevNmbLoop
        {
            get => Config.DevNmbLoop;
            set
            {
                Config.DevNmbLoop = value;
                OnPropertyChanged("NumShMod");
            }
        }
        public string DevNmbLoopStr { get => Config.DevNmbLoop.ToString(); }

        /// <summary>
        /// Setting the output count calls OnPropertyChanged with the name NumOutMod. SetMod also
        /// writes through this setter.
        /// </summary>
        public byte DevNmbOutput
        {
            get => Config.DevNmbOutput;
            set
            {
                Config.DevNmbOutput = value;
                OnPropertyChanged("NumOutMod");
            }
        }
        public string DevNmbOutputStr { get => Config.DevNmbOutput.ToString(); }

        /// <summary>
        /// The module with ID 1 is treated as the main one. This property collapses controls for
        /// that module and shows them for every other module, and IsNotMainModule returns the
        /// opposite.
        /// </summary>
        public Visibility IsMainModule
        {
            get
            {
                if (ID == 1) return System.Windows.Visibility.Collapsed;
                else return System.Windows.Visibility.Visible;
            }
        }

        public Visibility IsNotMainModule
        {
            get
            {
                if (ID == 1) return System.Windows.Visibility.Visible;
                else return System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Neither version setter calls OnPropertyChanged. Soft_versionStr and Hard_versionStr
        /// format the raw numbers with Aux.ParseSoftVersion and Aux.ParseHardVersion each time they
        /// are read.
        /// </summary>
        public UInt16 Soft_version
        {
            get => Config.Soft_version;
            set
            {
                Config.Soft_version = value;
            }
        }

        public string Soft_versionStr => Fiber.Service.Aux.ParseSoftVersion(Config.Soft_version);


        public UInt32 Hard_version
        {
            get => Config.Hard_version;
            set
            {
                Config.Hard_version = value;
            }
        }

        public string Hard_versionStr => Fiber.Service.Aux.ParseHardVersion(Config.Hard_version);

        public UInt32 ModulSerialNmb
        {
            get => Config.ModulSerialNmb;
            set
            {
                Config.ModulSerialNmb = value;
                OnPropertyChanged("ModulSerialNmb");
            }
        }

        public string ModulSerialNmbStr { get => Config.ModulSerialNmb.ToString(); }
        public string Description
        {
            get => Config.Description;
            set
            {
                Config.Description = value;
                OnPropertyChanged("Description");
            }
        }

        public byte PultPartIndex
        {
            get => Config.PultPartIndex;
            set
            {
                Config.PultPartIndex = value;
                OnPropertyChanged("PultPartIndex");
            }
        }

        public Boolean JumpToPart
        {
            get => Config.JumpToPart;
            set
            {
                Config.JumpToPart = value;
                OnPropertyChanged("JumpToPart");
            }
        }

        public Boolean ZonesIndicationEnabledInLinkedPart
        {
            get => Config.ZonesIndicationEnabledInLinkedPart;
            set
            {
                Config.ZonesIndicationEnabledInLinkedPart = value;
                OnPropertyChanged("ZonesIndicationEnabledInLinkedPart");
            }
        }

        /// <summary>
        /// For modules that are not pults (IsPult false), the getter reports true whatever Config
        /// holds, while the setter still stores the value. Only OP4 and OP16L modules expose the
        /// stored flag.
        /// </summary>
        public Boolean InternalInOutsEnabled
        {
            get
            {
                if (IsPult)
                    return Config.InternalInOutsEnabled;
                else
                    return true;
            }
            set
            {
                Config.InternalInOutsEnabled = value;
                OnPropertyChanged("InternalInOutsEnabled");
            }
        }

        /// <summary>
        /// OP4 and OP16L count as pults. Of these, only OP16L is also an I/O extender.
        /// </summary>
        public bool IsPult =>
             Config.DevType == Service.ModuleType.OP4
             || Config.DevType == Service.ModuleType.OP16L;

        public bool IsIOExtender =>
             Config.DevType == Service.ModuleType.OP16L;

        /// <summary>
        /// Pult controls show for OP4 and OP16L and are Hidden for every other type. Unlike
        /// Collapsed, Hidden keeps their layout space.
        /// </summary>
        public Visibility PultCtrlsVisibility
        {
            get
            {
                switch (Config.DevType)
                {
                    case Service.ModuleType.OP4:
                    case Service.ModuleType.OP16L:
                        return System.Windows.Visibility.Visible;
                    default:
                        return System.Windows.Visibility.Hidden;
                }

            }
        }

        /// <summary>
        /// A second group of controls, shown only for SKS100 modules and Hidden for every other
        /// type.
        /// </summary>
        public Visibility PultCtrlsVisibility2
        {
            get
            {
                switch (Config.DevType)
                {
                    case Service.ModuleType.SKS100:
                        return System.Windows.Visibility.Visible;
                    default:
                        return System.Windows.Visibility.Hidden;
                }

            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Applies per-type defaults, but only when the item is Active. OP4 gets OutNamesOP4.Out1
        /// with 4 loops and 6 outputs; OP16L gets 16 and 5, SKS10R 2 and 2, and OP4Ext 8 and 4.
        /// SKS100 sets only OutNames and keeps the current counts, and any other type changes
        /// nothing. The counts go through the DevNmbLoop and DevNmbOutput setters, so their
        /// notifications fire.
        /// </summary>
        public void SetMod()
        {
            if (Active)
            {
                switch ((Fiber.Service.ModuleType)(Byte)ModTypeInd)
                {
                    case Fiber.Service.ModuleType.OP4:
                        OutNames = OutNamesOP4.Out1;
                        DevNmbLoop = 4;
                        DevNmbOutput = 6;
                        break;
                    case Fiber.Service.ModuleType.OP16L:
                        OutNames = OutNamesOP16L.Out1;
                        DevNmbLoop = 16;
                        DevNmbOutput = 5;
                        break;
                    case Fiber.Service.ModuleType.SKS10R:
                        OutNames = OutNamesOP3T.Out1;
                        DevNmbLoop = 2;
                        DevNmbOutput = 2;

                        break;
                    case Fiber.Service.ModuleType.SKS100:
                        OutNames = OutNamesSKS100.Out1;
                        break;
                    case Fiber.Service.ModuleType.OP4Ext:
                        OutNames = OutNamesОП4EXT.Out1;
                        DevNmbLoop = 8;
                        DevNmbOutput = 4;
                        break;
                }
            }
        }
        #endregion

        #region Tech
        private ModTechItem tech;
        private InfItem inf;

        /// <summary>
        /// The module's own identification, as its «Информация» reads it.
        /// </summary>
        public InfItem Inf { get => inf; set { inf = value; OnPropertyChanged("Inf"); } }

        public ModTechItem Tech
        {
            get => tech;
            set
            {
                tech = value;
                OnPropertyChanged("Tech");
            }
        }
        #endregion

    }
}
