using System;
using System.Runtime.InteropServices;
using Fiber.Service;

namespace Fiber.ModelRaw
{
    /// <summary>
    /// Адрес сервера: имя (или IP) и порт. Вместе с заголовком интерфейса занимает
    /// запись таблицы интерфейсов (44 байта, как NoneInfCnf).
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class ServerConfig
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)]
        public byte[] domain_name = new byte[36];
        public ushort host_ip_port;
    }

    /// <summary>
    /// Номер телефона, упакованный по две цифры в байт.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class PackedPhoneNumber
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
        public byte[] dig = new byte[7];
    }

    /// <summary>
    /// Связи раздела с общими (тамбурными) разделами; вместе с PartArmedOptions дополняет
    /// заголовок PartConfig до 24 байт.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class PartCommConfig
    {
        public uint affects_lobby_part; // снятие раздела снимает общий раздел
        public uint arms_lobby_part;    // взятие раздела берет общий раздел
        public byte type_setting_common_part;
        public byte reserve;
    }

    /// <summary>
    /// d0 - не брать при открытой двери, d1 - тамбур выключен, d3 - передавать неисправность зоны,
    /// d4 - автообход зоны.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class PartArmedOptions
    {
        public byte pack;
    }

    /// <summary>
    /// Функция выхода: условие включения и времена в десятых долях секунды.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class OutputFunction
    {
        public byte pack_out_cfg; // d0 - функция включена
        public OutEvents type_output_funct;
        public ushort time_work_output;
        public ushort time_output_on;
        public ushort period_output;
    }

    /// <summary>
    /// Заголовок локального шлейфа; за ним на линии следуют параметры шлейфа (LoopUnion).
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class LoopLocalConfig
    {
        public ushort LoopID;
        public byte pack; // [0:2] тип ШС, [3:7] подтип
        public byte reserve;
    }

    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class RS485Config
    {
        public ModeRs485 mode_rs_485;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        byte[] align = new byte[3];
    }

    /// <summary>
    /// Разрешенные типы взятия (два набора по четыре) для пары разделов; в блоке пользователя
    /// хранится по байту на запись.
    /// </summary>
    public class LoginTypeArmedPart
    {
        public bool enable1_type_armed_1;
        public bool enable1_type_armed_2;
        public bool enable1_type_armed_3;
        public bool enable1_type_armed_4;
        public bool enable2_type_armed_1;
        public bool enable2_type_armed_2;
        public bool enable2_type_armed_3;
        public bool enable2_type_armed_4;
    }

    /// <summary>
    /// Версия оборудования: тип (d0-15), модификация (d16-23), группа (d24-31).
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class DevHardVersion
    {
        public ushort device_type;
        public byte device_modification;
        public byte group_device;
    }
}
