/*
 * Declares classes whose fields copy controller configuration and status blocks byte for byte,
 * plus a few plain helper classes. The classes marked Sequential with Pack = 1 have no padding,
 * and their ByValArray arrays are inlined at a fixed length, so the interop marshaller can copy
 * them to and from a flat byte buffer in declaration order. Reordering, adding or resizing fields
 * therefore changes the wire layout. Properties hold no storage and do not affect that layout:
 * they turn raw fields into display text (IP addresses, MAC strings, NUL-padded names) and read or
 * write single bits in flag bytes. Some array lengths are read from Model.CurrentDevice when an
 * object is built, so that model must be set before these classes are constructed.
 */
namespace Fiber.ModelRaw
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows;
    using Fiber.ModelRaw;
    using Fiber.Service;
    
    #region Структуры конфигурации 1 заб

    #region 	Астры

    /// <summary>
    /// One scanned WiFi network record laid out as 32 + 6 + 1 + 1 = 40 bytes; bssid, channel and
    /// rssi have no setters, so their values come only from the marshalled buffer.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class WiFiNetInfo
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] accessPoint = new byte[32];
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        readonly byte[] bssid = new byte[6];
        readonly byte channel;
        readonly sbyte rssi;

        /// <summary>
        /// Decodes with the system default code page and trims NUL padding from both ends, so
        /// "Home" followed by 28 zero bytes reads as "Home".
        /// </summary>
        public string AccessPoint => Encoding.Default.GetString(accessPoint).Trim('\0');
        /// <summary>
        /// Keeps the stored byte order and swaps BitConverter's dashes for colons, giving
        /// "01:02:03:04:05:06"; WiFiConfig.MAC prints its bytes in reverse order instead.
        /// </summary>
        public string Bssid => BitConverter.ToString(bssid).Replace("-", ":");
        public string Channel => channel.ToString();
        /// <summary>
        /// rssi is signed, so a stored 0xC4 reads as -60 rather than 196.
        /// </summary>
        public int Rssi => rssi;
        public string RssiStr => rssi.ToString();
    };


    /// <summary>
    /// WiFi client settings laid out as 64 + 3×4 + 32 + 6 + 4×1 + 2 = 120 bytes, with the reserve
    /// bytes keeping later fields at their offsets.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class WiFiConfig
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        readonly byte[] password = new byte[64];

        uint ip;
        uint gateway;
        uint netmask;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] accessPoint = new byte[32];

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        readonly byte[] bssid = new byte[6];

        readonly byte channel;
        readonly byte reserve;
        byte dhcp;
        readonly byte reserve1;
        ushort modulID;

        public string IP
        {
            get { byte[] ipBytes = BitConverter.GetBytes(ip); if (BitConverter.IsLittleEndian) Array.Reverse(ipBytes); return new IPAddress(ipBytes).ToString(); }
            set { byte[] ipBytes = IPAddress.Parse(value.Trim()).GetAddressBytes(); if (BitConverter.IsLittleEndian) Array.Reverse(ipBytes); ip = BitConverter.ToUInt32(ipBytes, 0); }
        }
        public string Gateway
        {
            // Same byte order and conversion as IP.
            get { byte[] ipBytes = BitConverter.GetBytes(gateway); if (BitConverter.IsLittleEndian) Array.Reverse(ipBytes); return new IPAddress(ipBytes).ToString(); }
            set { byte[] ipBytes = IPAddress.Parse(value.Trim()).GetAddressBytes(); if (BitConverter.IsLittleEndian) Array.Reverse(ipBytes); gateway = BitConverter.ToUInt32(ipBytes, 0); }
        }
        public string Netmask
        {
            // Same byte order and conversion as IP.
            get { byte[] ipBytes = BitConverter.GetBytes(netmask); if (BitConverter.IsLittleEndian) Array.Reverse(ipBytes); return new IPAddress(ipBytes).ToString(); }
            set { byte[] ipBytes = IPAddress.Parse(value.Trim()).GetAddressBytes(); if (BitConverter.IsLittleEndian) Array.Reverse(ipBytes); netmask = BitConverter.ToUInt32(ipBytes, 0); }
        }
        /// <summary>
        /// The setter zeroes all 32 bytes first so a shorter name leaves no tail of the old one; a
        /// name over 32 encoded bytes makes CopyTo throw.
        /// </summary>
        public string AccessPoint { get => Encoding.Default.GetString(accessPoint).Trim('\0'); set { Array.Clear(accessPoint, 0, 32); Encoding.Default.GetBytes(value).CopyTo(accessPoint, 0); } }
        /// <summary>
        /// Same clear-then-copy rule with a 64-byte limit; the getter returns the stored text as
        /// is.
        /// </summary>
        public string Password { get => Encoding.Default.GetString(password).Trim('\0'); set { Array.Clear(password, 0, 64); Encoding.Default.GetBytes(value).CopyTo(password, 0); } }
        /// <summary>
        /// Prints bssid from its last byte to its first, so stored 01 02 03 04 05 06 shows as
        /// "06:05:04:03:02:01".
        /// </summary>
        public string MAC => $"{this.bssid[5]:X2}:{this.bssid[4]:X2}:{this.bssid[3]:X2}:{this.bssid[2]:X2}:{this.bssid[1]:X2}:{this.bssid[0]:X2}";
        public string Channel => channel.ToString();
        /// <summary>
        /// Raw byte, passed through without checking its value.
        /// </summary>
        public byte Dhcp { get => dhcp; set => dhcp = value; }
        public ushort ModulID { get => modulID; set => modulID = value; }
    };

    /// <summary>
    /// Has no layout attributes; three plain byte fields.
    /// </summary>
    public class SensStatAstra
    {
        public byte reserve = 0;
        public byte pack1 = 0;
        public byte pack2 = 0;
    }
    /// <summary>
    /// статус датчиков в магистрали 
    /// </summary>
    public class SensStatLadogaRK
    {
        public byte[] SensDescript = new byte[12];
    }
    #endregion

    #region сетевые настройки
    /// <summary>
    /// Блок конфигурации ethernet - контроллера
    /// Используется для настройки Ethernet
    /// </summary>    
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class EthernetConfig
    {
        /// <summary>
        /// Addresses stay raw uints here, with no conversion to dotted text. The block is 6×4 + 2 +
        /// 32 + 2 = 60 bytes.
        /// </summary>
        public uint ip_addr;        //Адрес устройства (0 = случайный)
        public uint netmask;        //Маска сети
        public uint ip_gateway;     //Шлюз
        public uint if_broadaddr;   //Широковещательный адрес
        public uint ip_dns;         //Сервер DNS
        public uint ip_tftp;        //Сервер TFTP(не закончен)
        public ushort dhcp_enable = 0;     //Включить DHCP
        /// <summary>
        /// SNTP server name as NUL-padded text in a fixed 32 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]        
        public byte[] sntp_addr_str = new byte[32];
        /// <summary>
        /// Two trailing bytes round the block up to 60 bytes, a multiple of 4.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        byte[] EthernetConfigAlign =new byte[2]; //align
    }

    /// <summary>
    /// Идентификация устройства
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class ALLidentificators
    {
        /// <summary>
        /// 2 + 2 + 4 + 12 + 16 = 36 bytes; serial and name are raw byte arrays with no text
        /// accessors in this class.
        /// </summary>
        public UInt16 code_device=0;//тип контроллера
        public UInt16 dev_soft_version=0;//версия ПО
        public UInt32 dev_hard_version=0;//версия оборудования
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public byte[] serial_nmb = new byte[12];
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] symb_name_device = new byte[16];
    }
    #endregion сетевые настройки

    #region 	Параметры защиты  линии насосов =VS-RTI-006= 
    /// <summary>
    /// Параметры защиты  магистрали насосов=VS-RTI-006=     
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class GuardSinglConf
    {
        /// <summary>
        /// The initializers only give defaults to a new object; marshalling a buffer into the
        /// instance overwrites them.
        /// </summary>
        public ushort GSinglLoopThrLo = 2400;  //   мкА     Нижний порог защиты шлейфа от обрыва
        public ushort GSinglLoopThrHi = 3600;  //   мкА     Верхний порог защиты шлейфа от КЗ
        public ushort GSingLoopResist = 3000;  //   мкА     Сопротивление розетки
        public byte GuardLoopWork = 10;         //   сек     Время перехода насоса в режим Работа
        public byte GuardLoopRestore = 10;       //   сек     Время перехода насоса в режим Взведен
        public byte GSinglLoopThrNom = 20;     //   %       Предел разброса показателей сопротивления
        /// <summary>
        /// Copied as one raw byte; this class never reads its bits.
        /// </summary>
        public byte packGSC = 0;                    //   флаги параметров для передачи
        //==
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        readonly byte[] allign = new byte[6];    //   выравнивание до 20		
    }
    #endregion

    #region  === Параметры контроллера защиты двух насосов VS-RTI-008 (VS-RTI-016) ---  
    /// <summary>
    /// === Параметры контроллера защиты двух насосов VS-RTI-008 (VS-RTI-016) ---    
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class GuardDoublConf
    {
        /// <summary>
        /// Five thresholds stored as raw ushorts with no defaults, so they start at 0.
        /// </summary>
        public ushort GDoublLoopThr1;
        public ushort GDoublLoopThr2;
        public ushort GDoublLoopThr3;
        public ushort GDoublLoopThr4;
        public ushort GDoublLoopThr5;

        public byte GDoublLoopWork;
        /// <summary>
        /// Bit set read through the properties below, which use masks 2, 4, 16 and 32; mask 1, 8,
        /// 64 and 128 are not touched here.
        /// </summary>
        public byte pack = 0;
        /// <summary>
        /// The getter tests one bit; the setter ORs it in or clears only that bit with the inverted
        /// mask. Example: pack 0x06, then R1Tamper = true gives 0x16, then LoopNormal2Ind = false
        /// gives 0x14.
        /// </summary>
        public bool LoopNormal2Ind { get { return (this.pack & 2) > 0; } set { if (value) this.pack |= 2; else this.pack = (byte)(this.pack & ~2); } }
        public bool IsSeriesSchem { get { return (this.pack & 4) > 0; } set { if (value) this.pack |= 4; else this.pack = (byte)(this.pack & ~4); } }
        public bool R1Tamper { get { return (this.pack & 16) > 0; } set { if (value) this.pack |= 16; else this.pack = (byte)(this.pack & ~16); } }
        public bool R2Tamper { get { return (this.pack & 32) > 0; } set { if (value) this.pack |= 32; else this.pack = (byte)(this.pack & ~32); } }

        public byte pack2 = 0;
        public byte terminalRes = 0;
        public byte addResA = 0;
        public byte addResB = 0;

        /// <summary>
        /// True for any nonzero terminalRes; the value itself is not used here.
        /// </summary>
        public bool HasR0 { get => terminalRes > 0; }
    }

    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class FireConf
    {
        /// <summary>
        /// Layout is 2 + 2 + 5 + 7 = 16 bytes; FireTimeWork and FireTimeRestore default to 10, and
        /// the other fields start at 0.
        /// </summary>
        public ushort FLoopThrL;
        public ushort FLoopThrH;
        public byte FireTimeWork = 10;
        public byte FireTimeRestore = 10;
        public byte FireTimeBranchFail;
        public byte FireTimeReSetting;
        public byte FireTimeBranchFire;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
        readonly byte[] allign = new byte[7];
    }
    #endregion 

    #region Параметры ШС 8 теплового извещателя  ==RTI-008=
    /// <summary>
    /// Параметры ШС 8 теплового извещателя  RTI-008
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class TechnoConf
    {
        /// <summary>
        /// Same fields, defaults and byte layout as GuardSinglConf, so a buffer of one can be read
        /// as the other.
        /// </summary>
        public ushort GSinglLoopThrLo = 2400;  //   мкА     Нижний порог защиты шлейфа от обрыва
        public ushort GSinglLoopThrHi = 3600;  //   мкА     Верхний порог защиты шлейфа от КЗ
        public ushort GSingLoopResist = 3000;  //   мкА     Сопротивление розетки
        public byte GuardLoopWork = 10;         //   сек     Время перехода насоса в режим Работа
        public byte GuardLoopRestore = 10;       //   сек     Время перехода насоса в режим Взведен
        public byte GSinglLoopThrNom = 20;     //   %       Предел разброса показателей сопротивления
        public byte packGSC = 0;                    //   флаги параметров для передачи
        //==
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        readonly byte[] allign = new byte[6];    //   выравнивание до 20		
    };

    /// <summary>
    /// Конфигурация передающих модулей
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class MessagSenderConfig
    {
        /// <summary>
        /// The enum's underlying type sets how many bytes this field takes; the 3 align bytes that
        /// follow pad after it.
        /// </summary>
        public ProtoType TypeProto;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public Byte[] MessagSenderConfigAlign = new Byte[3];
        /// <summary>
        /// Default of 100 applies only to newly built objects.
        /// </summary>
        public UInt16 TelemetryTimeout = 100;
        public UInt16 AddrDst;
        /// <summary>
        /// 352 raw bytes copied as is; this class does not interpret them.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 352)]
        public byte[] InterfaceTabl = new byte[352];
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] MesSenderDescript = new byte[16];
    };

    /// <summary>
    /// Фильтры событий
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class MessagSenderFilter
    {
        /// <summary>
        /// Model.CurrentDevice.MaxInternalEvents / 32 is evaluated when the object is built, giving
        /// one 32-bit word for each 32 events; integer division drops any remainder. Marshalling
        /// uses the fixed SizeConst of 4 words.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public UInt32[] MessagFilter_lo = new UInt32[Model.CurrentDevice.MaxInternalEvents / 32];
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public UInt32[] MessagFilter_hi = new UInt32[Model.CurrentDevice.MaxInternalEvents / 32];
    };

    /// <summary>
    /// Статус состояния передающих модулей(ОП-4М)
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class MSStateOP4M
    {
        /// <summary>
        /// Allocated as Model.CurrentDevice.MaxMS × 34 bytes, 34 bytes per sender, while
        /// marshalling uses the fixed 68.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 68)]
        public byte[] messag_sender_stat_pack = new byte[Model.CurrentDevice.MaxMS * 34];
        public RemoteControlSvConnectStat remote_control_connect_stat;//статус облака
        public GsmModemStat gsm_modem_stat;//статус модема
    }

    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class MessagSenderStat
    {
        public ProtoType TypeProto;
        public byte index_send_intf;
        /// <summary>
        /// Allocated as four bytes per interface from Model.CurrentDevice.MaxInterfacesMS;
        /// marshalling uses the fixed 32.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] infoConnectStatPack = new byte[Model.CurrentDevice.MaxInterfacesMS * 4];
    }
    /// <summary>
    /// Настройка интернет интерфейса
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]//конфигурация интерфейса
    public class IternetInfCnf
    {
        /// <summary>
        /// The interface type comes first, so a reader can check it before reading the rest of the
        /// block.
        /// </summary>
        public InterfaceType inf_type = InterfaceType.GPRSInterface;
        /// <summary>
        /// New objects start with 2 here; GSMInfCnf starts with 0.
        /// </summary>
        public byte Pack = 2;          //упаковка
        public ushort align;

        /// <summary>
        /// Created by the initializer, so it is never null after construction.
        /// </summary>
        public ServerConfig ServerConfig = new ServerConfig();

        /// <summary>
        /// Trailing filler bytes that nothing in this class reads.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] max_inf_config = new byte[2];
    }

    /// <summary>
    /// Настройка GSM интерфейса
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]//конфигурация интерфейса
    public class GSMInfCnf
    {
        public InterfaceType inf_type = InterfaceType.SMSInterface;//тип интерфейса
        public byte Pack = 0;          //упаковка
        public ushort align;

        /// <summary>
        /// Created by the initializer, so it is never null after construction.
        /// </summary>
        public PackedPhoneNumber PackedPhoneNumber = new PackedPhoneNumber();//сервер

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
        public byte[] max_inf_config = new byte[33];
    }

    /// <summary>
    /// Настройка Заглушки
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]//конфигурация интерфейса
    public class NoneInfCnf
    {
        public InterfaceType inf_type = InterfaceType.NoneInterface;
        /// <summary>
        /// A type tag followed only by 43 unused filler bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 43)]
        public byte[] max_inf_config = new byte[43];
    }

    /// <summary>
    /// Обобщающий класс, предназначенный для конфигурирования интерфейсов программы                     
    /// </summary>
    public class InterfaceConfig
    {
        /// <summary>
        /// Has no layout attributes, so it is a plain holder and not marshalled as a block.
        /// </summary>
        public byte inf_type;
        public ushort Pack;

        /// <summary>
        /// Typed as Object, so any use needs a cast to a concrete config class.
        /// </summary>
        public Object Conf;
    }


    #region Перечень сim карт и точек доступа  vp-0002-07.13 FIBER ASTRA AUX
    /// <summary>
    /// Профиль точки доступа SIM карты
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class SimProfile
    {
        /// <summary>
        /// Three NUL-padded text buffers, 32 + 18 + 18 = 68 bytes, with no string accessors here.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] apn = new byte[32];
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 18)]
        public byte[] user_name = new byte[18];
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 18)]
        public byte[] password = new byte[18];
    }

    /// <summary>
    /// Данные gsm модуля
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class GSMProfileConf
    {
        /// <summary>
        /// All four nested objects are created by initializers, so none is null after construction.
        /// </summary>
        public SimProfile sim_access_point_1 = new SimProfile();
        public SimProfile sim_access_point_2 = new SimProfile();
        public IternetInfCnf TestGPRSServer1 = new IternetInfCnf();
        public IternetInfCnf TestGPRSServer2 = new IternetInfCnf();

        public byte policy_switching_SIM;    //tsett policy_switching_SIM
        public byte sms_telemetry_time;
        public byte sms_alarm_part_lim;
        public byte sms_event_part_lim;
        /// <summary>
        /// Raw 32-bit value that this class does not unpack.
        /// </summary>
        public uint sms_par_pack;
    }
    #endregion

    public class SNTPConf
    {
        public int TimeZone;
        /// <summary>
        /// Each array holds two null references; the elements must be assigned before use.
        /// </summary>
        public ServerConfig[] SntpGsmServer = new ServerConfig[2];//sntp gsm
        public ServerConfig[] SntpEthServer = new ServerConfig[2];//sntp eth
    }
    #endregion
    #endregion

    #region Конфигурация модуля в системе

    /// <summary>
    /// Конфигурация устройства в системе
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class ModConfig
    {
        /// <summary>
        /// Private fields exposed through the properties below; pultIndex and reservEnable have no
        /// property and are filled only from the marshalled buffer.
        /// </summary>
        ushort devID;
        ModuleType devType;
        byte devGateway = 0;
        byte devNmbLoop;
        byte devNmbOutput;
        ushort soft_version;
        uint hard_version;
        uint modulSerialNmb;
        byte deviceIndex;        
        readonly byte pultIndex;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] description = new byte[16]; //описание устройства
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] options = new byte[6]; //битовая маска фильтров событий и состояний                
        /// <summary>
        /// Bit mask read by FireTypeIsEnable, with one bit per index.
        /// </summary>
        public ushort FireEnable;
        readonly ushort reservEnable;//расширяемый массив включения                

        public byte DeviceSectionIndex { get => deviceIndex; set => deviceIndex = value; }//положение устройства в системе -> TD +value
        public ushort DevID { get => devID; set => devID = value; }//Устройства
        public ModuleType DevType { get => devType; set => devType = value; }
        public byte DevGateway { get => devGateway; set => devGateway = value; }
        public byte DevNmbLoop { get => devNmbLoop; set => devNmbLoop = value; }
        public byte DevNmbOutput { get => devNmbOutput; set => devNmbOutput = value; }
        public uint ModulSerialNmb { get => modulSerialNmb; set => modulSerialNmb = value; }
        public ushort Soft_version { get => soft_version; set => soft_version = value; }
        public uint Hard_version { get => hard_version; set => hard_version = value; }
        /// <summary>
        /// A DevID of 0 counts as an inactive entry.
        /// </summary>
        public bool IsActive => DevID != 0;
        /// <summary>
        /// Shifts FireEnable right by Index and tests the low bit: FireEnable 0x0008 with Index 3
        /// gives true. The ushort is promoted to int, so an Index from 16 to 31 gives false.
        /// </summary>
        public bool FireTypeIsEnable(int Index) => Convert.ToBoolean((FireEnable >> Index) & 1);
        /// <summary>
        /// Пульт-8
        /// </summary>
        public bool IsPult => DevType == ModuleType.Pult8 || DevType == ModuleType.Pult4;

        #region Properties only for PULT-8

        /// <summary>
        /// Reads and writes options[0] directly.
        /// </summary>
        public byte PultPartIndex { get => options[0]; set => options[0] = value; }
        public bool JumpToPart
        {
            get => ((options[1] & 0x01) > 0) ? true : false;
            // Clears the bit and then sets it again if value is true, leaving the other bits of
            // options[1] alone: 0x06 becomes 0x07 after setting true.
            set { options[1] = (byte)(options[1] & ~0x01); if (value) { options[1] = (byte)(options[1] | 0x01); } }
        }
        public bool ZonesIndicationEnabledInLinkedPart
        {
            get => ((options[1] & 0x02) > 0) ? true : false;
            set { options[1] = (byte)(options[1] & ~0x02); if (value) { options[1] = (byte)(options[1] | 0x02); } }
        }
        public bool InternalInOutsEnabled
        {
            get => ((options[1] & 0x04) > 0) ? true : false;
            set { options[1] = (byte)(options[1] & ~0x04); if (value) { options[1] = (byte)(options[1] | 0x04); } }
        }
        public string Description
        {
            get => Encoding.Default.GetString(description).Trim('\0');
            // An empty string is ignored and the old description stays; otherwise the 16 bytes are
            // zeroed before copying, and text over 16 encoded bytes makes CopyTo throw.
            set { if (value != "") { Array.Clear(description, 0, 16); Encoding.Default.GetBytes(value).CopyTo(description, 0); } }
        }
        #endregion
        /// <summary>
        /// Visible only for SKS100; any other type gets Hidden, which in WPF still reserves layout
        /// space, unlike Collapsed.
        /// </summary>
        public Visibility PultCtrlsVisibility => (DevType == ModuleType.SKS100) ? Visibility.Visible : Visibility.Hidden;
    }
    #endregion

    /// <summary>
    /// Статус состояния контроллера
    /// </summary>  
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class ModTechnoState
    {
        /// <summary>
        /// Two raw status bytes, a 2-byte block.
        /// </summary>
        public byte modul_stat_byte;//статус состояния :)
        public byte dev_out_error_stat;//статус состояния выходов
    }


    #region  параметры исполнительного устройства - адаптив VS-Radar6
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class CTechnoParamRecord
    {
        public CTechnoParamType type = CTechnoParamType.cth_none;
        public short value = (short)0;
        /// <summary>
        /// Text comes from the GetDescription extension applied to the type value.
        /// </summary>
        public string Name { get => type.GetDescription(); }
        public string Param { get => GetStrParam(); }
        /// <summary>
        /// The accumulated-charge type prints value unscaled. Any other type whose byte value is
        /// below 128 prints value × 0.1, so 235 shows "23.5" with the current culture's decimal
        /// separator. Types at 128 or above print "+".
        /// </summary>
        string GetStrParam() { return type == CTechnoParamType.cth_current_acumm_charge ? value.ToString() : ((byte)type < 128 ? (value * 0.1).ToString() : "+"); }
    }
    #endregion
}
