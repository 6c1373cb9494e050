/*
 * Marshalled state records for the panel's channels, GSM modem, outputs, zones, loops, Wi-Fi and
 * supply. Each class uses sequential layout with Pack = 1, so its fields map onto the reply bytes
 * in declared order with no padding between them. Fixed arrays carry SizeConst, and their
 * initializers give them exactly that length.
 */
using System;
using System.Runtime.InteropServices;
using Fiber.Service;

namespace Fiber.ModelRaw
{
    /// <summary>Состояние соединения интерфейса канала связи</summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class InfoConnectStat
    {
        public IntfStat intf_stat;
        public NetProtocol connect_typ;
        public InterfaceType intf_type;
        public byte reserve;
    }

    /// <summary>Связь с сервером удаленного конфигурирования</summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class RemoteControlSvConnectStat
    {
        /// <summary>
        /// Comes first, so the channel state follows it at offset 1 with no gap.
        /// </summary>
        public byte index_control_sv;
        public InfoConnectStat infoConnectStat = new InfoConnectStat();
    }

    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class GsmModemStat
    {
        /// <summary>
        /// Signed, so levels below zero can be held.
        /// </summary>
        public sbyte signalLevel;
        public byte simNum;
        public GSMModuleStat gsm_module_stat;
    }

    /// <summary>Выходы: бит на выход</summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class OutState
    {
        /// <summary>
        /// Bit n stands for output n, so one word covers up to 32 outputs; fails uses the same bit
        /// positions.
        /// </summary>
        public uint statuses;
        public uint fails;
    }

    /// <summary>Состояние шлейфов зоны: байт на шлейф</summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class ZoneShState
    {
        /// <summary>
        /// Initialized to 16 bytes so that the array matches SizeConst.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] AttachedSh = new byte[16];
    }

    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class WiFiState
    {
        public sbyte Rssi;
    }

    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class LoopState
    {
        /// <summary>
        /// Example: 0x1A is 0b0001_1010, which gives type 2 from bits 0-2 and subtype 3 from bits
        /// 3-6.
        /// </summary>
        public byte packType; // [0:2] тип ШС, [3:6] подтип
        public byte Stat;
        public byte pack;
        public byte reserve;
        /// <summary>
        /// At offset 4, after the four single bytes, which makes the record 6 bytes long.
        /// </summary>
        public ushort LoopCurrResist;
    }

    /// <summary>Напряжения (десятые доли вольта) и ток заряда (мА) прибора</summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class ModTechItself
    {
        /// <summary>
        /// Twelve ushorts make 24 bytes. In tenths of a volt, a raw value of 124 means 12.4 V.
        /// </summary>
        public ushort curr_charg;
        public ushort volt_5ps24;
        public ushort volt_12bat;
        public ushort volt_220;
        public ushort volt_5;
        public ushort volt_12;
        public ushort volt_ext_supply;
        public ushort volt_24_out;
        public ushort volt_12_f;
        public ushort volt_12_ext_out;
        public ushort volt_gsm_modul;
        public ushort volt_3_3_intern;
    }

    /// <summary>Технологическое состояние модуля ОП-16Л (поля не разбираются)</summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class ModTechOP16L
    {
    }
}
