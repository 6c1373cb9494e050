using System;
using System.Runtime.InteropServices;

namespace Fiber.ModelRaw
{
    /// <summary>Запись журнала: 16 байт</summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class FullRecordJournal
    {
        public uint timestamp; // секунды от 1970-01-01
        public LogRecord LogRecord = new LogRecord();
    }

    /// <summary>pack: d0-7 код события; CurrentLog - параметры события (SecLog/TechLog)</summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class LogRecord
    {
        public ushort pack;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] CurrentLog = new byte[10];
    }

    /// <summary>Параметры события охранного журнала</summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class SecLog
    {
        public byte partition;
        public byte us_zone;
        public byte param_1;
        public byte reserve;
        public ushort param_2;
        public ushort param_3;
        public ushort reserve2;
    }

    /// <summary>Параметры события технологического журнала (в таблицу не выводятся)</summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class TechLog
    {
    }
}
