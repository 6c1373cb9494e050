/*
 * Declares classes whose sequential, mostly one-byte-packed field order mirrors device
 * configuration and state records, so they can be marshaled to and from raw bytes. Packed bit
 * fields are exposed through properties that shift and mask a backing byte or word, and setters
 * clear a bit before setting it. The Astra-M classes turn raw radio parameters into Russian
 * display strings. The wireless-sensor status class ranks its flags into a single status text.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Fiber.ModelRaw
{
    /// <summary>
    /// Marshals to 48 bytes: 4+2+2+2, the 9-byte reserve, 1, 10, 16 and 2. The private arrays are
    /// still marshaled, so removing or resizing them shifts every later field.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class ObjConfig
    {
        public uint ObjAddr; // object address number
        public ushort ObjID;
        public ushort ObjIdSys;
        public ushort packObjConfig;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
        byte[] ObjConfReserve = new byte[9];
        public sbyte Reserve;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] ObjDescriptPhone = new byte[10];
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] ObjDescriptName = new byte[16];
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        byte[] ObjStructAlign = new byte[2];
    }

    /// <summary>
    /// The two server records are marshaled first. The access code, the one-byte mode and three
    /// reserve bytes follow them, making the tail eight bytes.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class ControlServerConfig // Description structure of access settings of remote control
    {
        public IternetInfCnf server1 = new IternetInfCnf();
        public IternetInfCnf server2 = new IternetInfCnf();
        // and general parameters
        public uint code_access_remote_config;
        // режим соединения
        public byte mode_connect_open;
        // выравнивание
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        byte[] reserve = new byte[3]; // выравнивание
    };

    /// <summary>
    /// data0 is shared, so OutModulIndex and OutAddrWireless are two views of the same byte and
    /// setting one changes the other; data1 backs OutInModul.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class OutConfig // Description of the structure of an output
    {   
        public ushort OutID;
        public byte OutPartIndex;
        public byte OutIndexInPart;
        public Service.PresetOutType OutIndexPreset;
        public byte outPack; // d0 - контроль неисправности выхода
        public byte data0; // ModuleIndex | Addr_Wireless
        public byte data1; // InModule
        public OutputFunction[] OutputFunction;
        // Для ТВО
        public byte OutModulIndex // 0xff - PCB
        {
            get { return data0; }
            set { data0 = value; }
        }
        public byte OutInModul
        {
            get { return data1; }
            set { data1 = value; }
        }
        // Для ТВС
        public byte OutAddrWireless
        {
            get { return data0; }
            set { data0 = value; }
        }
        public bool OutFaultMonitor
        {
            get { return Convert.ToBoolean((byte)((outPack >> 0) & 1)); }
            // Clears bit 0, then sets it again only for true, leaving the other bits of outPack.
            // For example, outPack 0x06 becomes 0x07 on true and stays 0x06 on false.
            set
            {
                outPack = (byte)(outPack & ~(1 << 0));
                if (value)
                    outPack |= (byte)(1 << 0); // use output as fault? (yes/no)
            }
        }
    }



    /// <summary>
    /// Marshals to 97 bytes: 64 per-zone bytes, one packed byte and a 32-byte description.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class TypeArmed
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] type_armed_zone = new byte[64];
        public byte PackTypeArmed;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] TypeArmDescript = new byte[32];
    }


    /// <summary>
    /// A new instance defaults to object address 1 and to 30 for both the entry and the exit delay.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class PartConfig
    {
        public ushort PartID;
        public byte PartQuantityZone;
        public byte PartQuantityOutput;
        public uint PartObjAddr = 1;
        public byte reserve;
        public byte pack; // пакет побитовых настроек
        public byte PartDelayEntry = 30;
        public byte PartDelayExit = 30;
        public PartCommConfig PartCommConfig = new PartCommConfig();
        public PartArmedOptions PartArmedOptions = new PartArmedOptions();
        // выравнивание
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        byte[] align = new byte[1];
        /// <summary>
        /// Created with MaxTypeON slots, each of which is null until it is assigned.
        /// </summary>
        public TypeArmed[] PartTypeArmed = new TypeArmed[Model.CurrentDevice.MaxTypeON];
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] PartDescript = new byte[32];
    }

    /// <summary>
    /// Zone masks are 64-bit, with bit n for zone n within the part. Every zone query shifts the
    /// mask right by the index and tests bit 0, so AlertedZone 0x05 gives true for zones 0 and 2
    /// only.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class PartState
    {
        public UInt64 CurrExceptZone; // Исключённые зоны
        public UInt64 AlertedZone; // Сработанные зоны
        public byte CurrUser; // Выбранный пользователь
        public byte CurrTypeArmed; // Выбранный тип взятия
        public byte pack1;
        public byte pack2;
        public byte lockArmed;
        public byte reserv;
        public byte crc_1, crc_2; // контрольная сумма составляющих
        public UInt64 ShadowStatZone; // Состояние зон: 0-норма, 1-нарушена
        public UInt16 objRef; // Ссылка на объект
        public UInt16 tehnoPack; // Состояние технологических событий: d0 - питание, d1 - аккумулятор, d2 - тревога кнопки мед. помощи, d3 - протечка воды, d4 - утечка газа, d5 - опасный уровень температуры
        public UInt64 FailuredZones; // Неисправные зоны
        public UInt64 LowBatteryZones;
        /// <summary>
        /// A byte argument binds to this public overload and an int argument to the internal one
        /// below; both test the same bit of LowBatteryZones.
        /// </summary>
        public bool LowBatteryZone(byte Index) // Состояние индикатора батареи датчика
            { return Convert.ToBoolean((LowBatteryZones >> Index) & 1); }
        /// <summary>
        /// The six technological flags read bits 0 to 5 of tehnoPack, in the order listed beside
        /// that field.
        /// </summary>
        public bool UPSpower
        { get { return Convert.ToBoolean((tehnoPack >> 0) & 1); } }
        public bool UPSAccProblem
        { get { return Convert.ToBoolean((tehnoPack >> 1) & 1); } }
        public bool MedicalBtn
        { get { return Convert.ToBoolean((tehnoPack >> 2) & 1); } }
        public bool Flooding
        { get { return Convert.ToBoolean((tehnoPack >> 3) & 1); } }
        public bool Gasing
        { get { return Convert.ToBoolean((tehnoPack >> 4) & 1); } }
        public bool TemperatureAlert
        { get { return Convert.ToBoolean((tehnoPack >> 5) & 1); } }


        /// <summary>
        /// C# masks a 64-bit shift count to its low six bits, so an index of 64 reads bit 0 again.
        /// Indexes 0 to 63 map one-to-one onto zones.
        /// </summary>
        internal bool FailuredZone(int zoneIndexInPart) // Состояние индикатора неисправности зоны
        {
            return Convert.ToBoolean((FailuredZones >> zoneIndexInPart) & 1);
        }
        
        internal bool LowBatteryZone(int zoneIndexInPart) // Состояние индикатора батареи датчика
        {
            return Convert.ToBoolean((LowBatteryZones >> zoneIndexInPart) & 1);
        }

        internal bool OpenedZone(int zoneIndexInPart)
        {
            return Convert.ToBoolean((ShadowStatZone >> zoneIndexInPart) & 1);
        }

        internal bool ExceptedZone(int zoneIndexInPart)
        {
            return Convert.ToBoolean((CurrExceptZone >> zoneIndexInPart) & 1);
        }

        internal bool AlertededZone(int zoneIndexInPart)
        {
            return Convert.ToBoolean((AlertedZone >> zoneIndexInPart) & 1);
        }
    }

    /// <summary>
    /// Although packed at 4, all fields fit without padding: 2+1+1+16 gives the 20 bytes noted
    /// below.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public class PultConfig
    { // Size = 20
        public ushort PultID;
        public byte PultPartIndex;
        public byte pack;
        /// <summary>
        /// Bits 0, 1 and 2 of pack back JumpToPart, LinkedPartZoneIndication and UsingInternalIO.
        /// Each setter clears its own bit and sets it again only when value is true, leaving the
        /// other two.
        /// </summary>
        public bool JumpToPart // Перейти на раздел при нажатии?
        {
            get {
                if ((pack & 0x01) > 0)
                    return true; else return false;
            }
            set {
                pack = (byte)(pack & ~(1 << 0));
                if (value) pack |= (byte)(1 << 0);
            }
        }
        public bool LinkedPartZoneIndication // Индикация состояния зоны?
        {
            get {
                if ((pack & 0x02) > 0)
                    return true; else return false;
            }
            set {
                pack = (byte)(pack & ~(1 << 1));
                if (value) pack |= (byte)(1 << 1);
            }
        }
        public bool UsingInternalIO // Использовать встроенные входы/выходы?
        {
            get {
                if ((pack & 0x04) > 0)
                    return true; else return false;
            }
            set {
                pack = (byte)(pack & ~(1 << 2));
                if (value) pack |= (byte)(1 << 2);
            }
        }
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] 
        public byte[] PultDescript = new byte[16];
    }

    /// <summary>
    /// For a new instance, the key and Dallas access levels both start at LevelAccess.User, and
    /// pack1 starts at 0.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class UserConfig
    {
        public ushort UserId;
        public ushort pack1 = 0;
        public uint CodeAccessKeyb; // Код доступа с клавиатуры
        public uint LoginAccessPartInt; // Доступ к разделам
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] LoginTypeArmedPart = new byte[16]; // Доступ к типам взятия для разделов
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)] 
        public byte[] CodeAccessDallas = new byte[6];
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)] 
        public byte[] PhoneNumber = new byte[6];
        public Service.LevelAccess TypeCodeAccessKey = Service.LevelAccess.User;
        public Service.LevelAccess TypeCodeAccessDall = Service.LevelAccess.User;
        public byte KTSid;
        public byte UserReserved;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] UserDescript = new byte[16];
    }

    // Статус о состоянии системы
    public class SensStatAstraM
    {
        /// <summary>
        /// Plain class with no layout attributes; its three bytes are ordinary fields.
        /// </summary>
        public byte rest_battery;
        public byte pack1 = 0;
        public byte pack2 = 0;
    }

#region АСТРА-М

    /// <summary>
    /// The radio parameters take the first nine bytes, and the 56-byte array pads the record after
    /// them. The string properties add nothing to the layout.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class ItemAstraM
    {
        public ushort MasterID;
        public byte letter_frequency; // литера частот
        public byte time_control_chann; // время контроля канала связи, мин (3,4,5,6,7,8,9,10,15,20,30,40) = (0,1,2,3,4,5,6,7,8,9,10,11)
        public byte q_test; // Количество
        public byte nmb_registered_rtu; // кол-во зарег. РТУ 
        public byte max_control_tout; // макс. отсутствие контроля
        /* d1 - Тип радиоканала: 0 = РК1, 1 = РК2 */
        public byte bit_set;
        // время автовосстановления РТУ после срабатывания сек
        public byte TimeSensRest;
        /// <summary>
        /// Reads bit 1 of bit_set, whereas AstraMNetParametrs reads bit 0 of e_type_rim.
        /// RadioTypeTxt adds 1, so a stored 0 displays as channel type 1.
        /// </summary>
        public byte RadioType
        { get { return (byte)((bit_set >> 1) & 1); } }

        public string RadioTypeTxt
        { get { return "Тип радиоканала РК" + (RadioType + 1).ToString(); } }

        public byte TimeCtrlIndex
        {
            get
            {
                // Maps a period in minutes to its list position, so 15 gives 8. Any unlisted
                // value, 0 included, falls back to 0, the 3-minute entry.
                switch (time_control_chann)
                {
                    case 3: return 0;
                    case 4: return 1;
                    case 5: return 2;
                    case 6: return 3;
                    case 7: return 4;
                    case 8: return 5;
                    case 9: return 6;
                    case 10: return 7;
                    case 15: return 8;
                    case 20: return 9;
                    case 30: return 10;
                    case 40: return 11;
                    default: return 0;
                }
            }
        }
        public string TimeCtrlTxt
        {
            get
            {
                string txt = "";
                // Turns the index back into text: a period of 15 goes to index 8 and shows 15
                // minutes, and an unlisted period such as 12 shows as 3 minutes.
                switch (TimeCtrlIndex)
                {
                    case 0: txt = "3 мин"; break;
                    case 1: txt = "4 мин"; break;
                    case 2: txt = "5 мин"; break;
                    case 3: txt = "6 мин"; break;
                    case 4: txt = "7 мин"; break;
                    case 5: txt = "8 мин"; break;
                    case 6: txt = "9 мин"; break;
                    case 7: txt = "10 мин"; break;
                    case 8: txt = "15 мин"; break;
                    case 9: txt = "20 мин"; break;
                    case 10: txt = "30 мин"; break;
                    case 11: txt = "40 мин"; break;
                    default: txt = "3 мин"; break;
                }
                return "Период связи " + txt;
            }
        }
        public byte TimeOutIndex
        { get { return max_control_tout; } }

        public string TimeOutCtrlTxt
        {
            get
            {
                // Uses the raw minute value, not TimeCtrlIndex: 5 minutes with max_control_tout 2
                // gives 5*2*10 = 100. A zero on either side makes the product 0, which returns the
                // fixed 6-minute text.
                double val = (double)time_control_chann * max_control_tout * 10;
                if (val == 0) 
                    return "Период контроля 6 мин (контролирует БРШС)";
                return "Период контроля " + val + " мин";
            }
        }
        public string RestoreTimeTxt
        {
            get
            {
                // Zero turns auto-restore off; any other value is shown as seconds.
                if (TimeSensRest == 0) return "Автовосстановление зон выключено";
                else
                    return "Время автовосстановления " + TimeSensRest + " сек";
            }
        }

        public string LiterTxt
        { get { return "Литера " + letter_frequency; } }

        public string NumSensTxt
        { get { return "Всего датчиков " + nmb_registered_rtu; } }

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 56)] 
        public byte[] align = new byte[56];
    }

    /// <summary>
    /// Eight one-byte fields with no padding, so the record marshals to 8 bytes; the string
    /// properties are not part of the layout.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class AstraMNetParametrs
    {
        public byte radio_channel; // литера частот
        public byte t_channel; // время контроля канала связи
        public byte q_test;
        public byte t_timeout; // макс. отсутствие контроля
        /* d0 - Тип радиоканала: 0 = РК1, 1 = РК2 */
        public byte e_type_rim;
        public byte restore_time; // время автовосстановления РТУ после срабатывания (сек)
        public byte sens_qnt;
        public byte reserve2;
        public string RadioTypeTxt
        { get { return "Тип радиоканала РК" + ((e_type_rim & 1) + 1); } }
        public string LiterTxt
        { get { return "Литера " + radio_channel; } }
        public string TimeCtrlTxt
        {
            get
            {
                // t_channel counts ten-second steps, so 30 gives 300 seconds, shown as 5 minutes.
                // Concatenating a double follows the current culture, so a fraction such as 0.5
                // may print with a comma.
                double val = t_channel * 10d / 60;
                return "Период связи " + val + " мин";
            }
        }
        public string TimeOutCtrlTxt
        {
            get
            {
                // The integer product is at most 255*255*100 = 6,502,500 and is then converted to
                // double. For example, t_timeout 3 and t_channel 30 give 9000, shown as 150
                // minutes.
                double val = t_timeout * t_channel * 100;
                if (val == 0) return "Период контроля 6 мин (контролирует БРШС)";
                return "Период контроля " + (val / 60) + " мин";
            }
        }
        public string NumSensTxt
        { get { return "Всего датчиков " + sens_qnt; } }
        public string RestoreTimeTxt // автовосстановление РТУ после срабатывания (сек)
        {
            get
            {
                if (restore_time == 0) return "Автовосстановление зон выключено";
                else
                    return "Время автовосстановления " + restore_time + " сек";
            }
        }
    }

    #endregion

    #region РШС

    /// <summary>
    /// Базовый класс настроек РШС-ов
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class SensWirelessConfig
    {
        /// <summary>
        /// sens_category: 0 - защита дома
        /// 1 - защита дома, двери
        /// 2 - защита дома, окна
        /// 3,4 - занято
        /// 5,6,7 - спец. 
        /// </summary>
        public SensCategory Category
        {
            // Low three bits of сategoryAndChanals, cast to SensCategory. NumChanals reads bits 4
            // and 5, so 0x32 gives category 2 and NumChanals 3, which the summary lists as four
            // channels.
            get { return (SensCategory)(byte)(сategoryAndChanals & 7); }
        }

        /// <summary>
        /// sens_quantity_chanels: 0 - 1 канал 
        /// 1 - 2 канала
        /// 2 - 3 канала
        /// 3 - 4 канала
        /// </summary>
        public byte NumChanals
        {
            // Bit 3 and bits 6 to 7 of сategoryAndChanals are read by neither property.
            get { return (byte)((сategoryAndChanals >> 4) & 3); }
        }

        /// <summary>
        /// The marshaled layout starts here, since properties take no space: 1+2+1+4+2+1+1+32 gives
        /// 44 bytes.
        /// </summary>
        public byte SensID;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] 
        public byte[] Sens = new byte[2]; // r_num; select_relay:nibble

        public byte CategoryAndRelay;
        /* sens_type
         0,1 - занято
         2,3,5 - медицина
         4 - пожарный датчик
         6,7 - выносной пост дистанционного управления
         */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] 
        public byte[] SensChannIndex = new byte[4];
        public ushort SerialNmb;
        public byte сategoryAndChanals;

        public byte AttentionToFireTime;
        // Имя
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] 
        public byte[] SensDescript = new byte[32];
    }
    
    /// <summary>
    /// Статус РШС-ов
    /// ladoga
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class WrlsSensStateLadoga
    {
        // byte 0
        public bool Loss
        { get { return Convert.ToBoolean((byte1 >> 0) & 1); } }
        /// <summary>
        /// Loss through Recognition read bits 0 to 7 of byte1, Light through Alarm2 read byte2, and
        /// Alarm3 and Alarm4 read bits 0 and 1 of byte3.
        /// </summary>
        public bool MainPower
        { get { return Convert.ToBoolean((byte1 >> 1) & 1); } }
        public bool BackupPower
        { get { return Convert.ToBoolean((byte1 >> 2) & 1); } }
        public bool Tamper
        { get { return Convert.ToBoolean((byte1 >> 3) & 1); } }
        public bool Fail
        { get { return Convert.ToBoolean((byte1 >> 4) & 1); } }
        public bool Armed
        { get { return Convert.ToBoolean((byte1 >> 5) & 1); } }
        public bool Sound
        { get { return Convert.ToBoolean((byte1 >> 6) & 1); } }
        public bool Recognition
        { get { return Convert.ToBoolean((byte1 >> 7) & 1); } }
        // 1
        public bool Light
        { get { return Convert.ToBoolean((byte2 >> 0) & 1); } }
        public bool Fire
        { get { return Convert.ToBoolean((byte2 >> 1) & 1); } }
        public bool Test
        { get { return Convert.ToBoolean((byte2 >> 2) & 1); } }
        public bool ArmButton
        { get { return Convert.ToBoolean((byte2 >> 3) & 1); } }
        public bool DisarmButton
        { get { return Convert.ToBoolean((byte2 >> 4) & 1); } }
        public bool PanicButton
        { get { return Convert.ToBoolean((byte2 >> 5) & 1); } }
        public bool Alarm1
        { get { return Convert.ToBoolean((byte2 >> 6) & 1); } }
        public bool Alarm2
        { get { return Convert.ToBoolean((byte2 >> 7) & 1); } }
        // 2
        public bool Alarm3
        { get { return Convert.ToBoolean((byte3 >> 0) & 1); } }
        public bool Alarm4
        { get { return Convert.ToBoolean((byte3 >> 1) & 1); } }

        /// <summary>
        /// Only the highest-priority state is reported: Fail, then Test, then Fire, then any of the
        /// four alarms, otherwise normal.
        /// </summary>
        public string Status(byte chan)
        {
            string txt;
            if (Fail)
                txt = "Неисправен";
            else
                if (Test)
                    txt = "Тест";
                else
                    if (Fire)
                        txt = "Пожар";
                    else
                        if (Alarm1 || Alarm2 || Alarm3 || Alarm4)
                            txt = "Нарушение";
                        else
                            txt = "Норма";
            // chan is 1-based, so 1 gives 'A' and 2 gives 'B'; chan 0 gives '@'.
            char tmp = 'A';
            tmp = (char)(tmp + (chan - 1));
            txt = "Статуc " + tmp + ": " + txt;
            return txt;
        }

        /// <summary>
        /// Layout order is four descriptor bytes, the three flag bytes, level, signed noise, signed
        /// parameter and battery, eleven bytes in all.
        /// </summary>
        public byte sensSystem;
        public byte sensType;
        public byte sensCategory;
        public byte channNmb;

        public byte byte1=0;
        public byte byte2=0;
        public byte byte3=0;

        public byte levelByte;
        public sbyte noiseByte;
        public sbyte parameter;

        public byte rest_battery;
    }

    /// <summary>
    /// РШС мастера
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class WrlsMasterConfig
    {
        /// <summary>
        /// Marshals to 84 bytes: 2+2, the 64 master bytes, two timing bytes and 14 trailing reserve
        /// bytes.
        /// </summary>
        public UInt16 WirelessManufacturer;
        public UInt16 allign; // выравнивание
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)] 
        public byte[] masterBytes = new byte[64];
        public byte TimeoutCtrl;
        public byte RestoreTime;
        // Выравнивание до конца
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)] 
        public byte[] resrve = new byte[14]; // выравнивание
    }

    #endregion
}
