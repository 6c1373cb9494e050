/*
 * Packs each zone's loop settings into sixteen 16-bit words and exposes zone state flags.
 * SetupLoop zeroes a word, then ORs in the type at bits 8-9, the sensor index at bits 0-7 and the
 * channel at bits 10-11. The getters mask the same fields back out. ZoneState reads single bits of
 * its pack byte, several of them under two names.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Fiber.ModelRaw
{
    /// <summary>
    /// Marshals to 70 bytes: six header bytes, 16 loop words and a 32-byte description.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class ZoneConfig // Description structure zones / items
    {
        public UInt16 ZoneID; //Смещ 0
        public byte ZonePartIndex; //Смещ 2
        public byte ZoneIndexInPart; //Смещ 3
        public byte PackZoneType; // Смещ 4 Тип зоны
        public byte ZoneAlign; //Смещ 5
        /// <summary>
        /// Настройки датчиков зоны:
        /// биты 0-7 - индекс датчика
        /// биты 8-9 - тип датчика
        /// биты 10-11 - канал
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] 
        public UInt16[] ZoneLoopConf = new UInt16[16];

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] 
        public byte[] ZoneDescript = new byte[32];
        // Функции для работы с датчиком и типом датчика wire/wireles
        public void SetupLoop(int Index, Service.TypeLoop Type, byte Num, byte ChanIdx)
        {
            // validate
            if (Index > Model.CurrentDevice.MaxLoopsInZone) return;
            if (Index < 0) return;
            // The setters only OR bits in, so without zeroing the word first, old type, index and
            // channel bits would merge with the new ones. For a type of value 1, wired sensor 5
            // and channel 2, the word becomes 0x100 | 4 | 0x800 = 0x904.
            ZoneLoopConf[Index] = 0;
            SetType(Index, Type);
            SetSensorIdx(Index, Type, Num);
            SetChanal(Index, ChanIdx);
        }

        public void SetType(int Index, Service.TypeLoop Type)
        {
            ZoneLoopConf[Index] |= (UInt16)((UInt16)Type << 8);
        }

        public Service.TypeLoop GetType(int Index)
        {
            return (Service.TypeLoop)((ZoneLoopConf[Index] >> 8) & 3);
        }

        public void SetSensorIdx(int Index, Service.TypeLoop Type, byte Num)
        {
            // A non-wireless sensor number is stored one lower and restored by GetSensorIdx; a
            // wired 0 wraps to 255 in the byte.
            if (Type != Service.TypeLoop.Wireless) Num--;
            ZoneLoopConf[Index] |= Num;
        }
        
        public byte GetSensorIdx(int Index, Service.TypeLoop Type)
        {
            byte num = (byte)(ZoneLoopConf[Index] & 0xFF);
            if (Type != Service.TypeLoop.Wireless) num++;
            return num;
        }

        public void SetChanal(int Index, byte ChanIdx)
        {
            // Only two bits are read back, so just channels 0 to 3 round-trip.
            ZoneLoopConf[Index] |= (UInt16)(ChanIdx << 10);
        }

        public byte GetChanal(int Index)
        {
            return (byte)((ZoneLoopConf[Index] >> 10) & 3);
        }

        /// <summary>
        /// A loop whose type bits are zero counts as unused.
        /// </summary>
        public bool GetActive(int Index)
        {
            // Tests the type bits 8 to 9.
            return (((ZoneLoopConf[Index] >> 8) & 3) != 0);
        }
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class ZoneState
    {
        /// <summary>
        /// Fields take eight bytes. Several flags share bits: Fail and Smoke read bit 1, Alert and
        /// Heat bit 2, Alerted and FireFail bit 5, Tamper and Fire bit 6.
        /// </summary>
        public byte packType;
        public UInt16 ZoneLoopStat; // 2 бита на каждый датчик
        public UInt16 ZoneLoopFailure;  // 2 бита на каждый датчик: b0 - обрыв; b1 - КЗ
        public byte reserve;
        public byte pack; // d0 - зона исключена
        public byte reserve2;
        public bool Exclude
        { get { return Convert.ToBoolean((pack >> 0) & 1); } }
        public bool Fail
        { get { return Convert.ToBoolean((pack >> 1) & 1); } }
        public bool Smoke
        { get { return Convert.ToBoolean((pack >> 1) & 1); } }
        public bool Alert
        { get { return Convert.ToBoolean((pack >> 2) & 1); } }
        public bool Heat
        { get { return Convert.ToBoolean((pack >> 2) & 1); } }
        public bool Alerted
        { get { return Convert.ToBoolean((pack >> 5) & 1); } }
        public bool FireBtn
        { get { return Convert.ToBoolean((pack >> 3) & 1); } }
        public bool Attention
        { get { return Convert.ToBoolean((pack >> 4) & 1); } }
        public bool FireFail
        { get { return Convert.ToBoolean((pack >> 5) & 1); } }
        public bool Tamper
        { get { return Convert.ToBoolean((pack >> 6) & 1); } }
        public bool FireTamper
        { get { return Convert.ToBoolean((pack >> 7) & 1); } }
        public bool Fire
        { get { return Convert.ToBoolean((pack >> 6) & 1); } }
    }
}
