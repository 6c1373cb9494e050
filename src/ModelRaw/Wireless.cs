/*
 * Fixed byte layouts with Pack = 1, so no padding is added between fields, for the wireless
 * network parameters, base station records and sensor registration results. Each class maps field
 * by field onto the bytes in declaration order, so reordering or retyping a field shifts every
 * byte after it.
 */
using System;
using System.Runtime.InteropServices;

namespace Fiber.ModelRaw
{
    /// <summary>
    /// pack1: d0-3 литера, d4 тип радиомодуля; pack2: d0-3 период связи, d4-7 допустимые пропуски.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class LadogaRKNetParametrs
    {
        public byte nmb_registered_td;
        public byte net_nmb;
        public byte pack1;
        public byte pack2;
    }

    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class LadogaRKAddNetParametrs
    {
        public byte TimeOutControl;
        public byte RestoreTime;
    }

    /// <summary>Ответ на чтение параметров сети: основные и дополнительные вместе</summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class LadogaRKNetParametrsExt
    {
        /// <summary>
        /// The six fields repeat LadogaRKNetParametrs and then LadogaRKAddNetParametrs in order, so
        /// one reply carries both sets.
        /// </summary>
        public byte nmb_registered_td;
        public byte net_nmb;
        public byte pack1;
        public byte pack2;
        public byte TimeOutControl;
        public byte RestoreTime;
    }

    /// <summary>
    /// Запись базовой станции в WrlsMasterConfig.masterBytes (Const.MaxTalraliaUALE записей).
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class ItemLadogaRK
    {
        /// <summary>
        /// Each record is 2 + 4 + 10 = 16 bytes; align fills the record out to that size.
        /// </summary>
        public ushort MasterID;
        public LadogaRKNetParametrs netParametrs = new LadogaRKNetParametrs();
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] align = new byte[10];
    }

    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class RegSensResultLadogaRK
    {
        public byte sensor_number;
        public byte sensor_type;
    }

    /// <summary>
    /// Same two-byte layout as RegSensResultLadogaRK.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class RegSensResultAstraM
    {
        public byte sensor_number;
        public byte sensor_type;
    }
}
