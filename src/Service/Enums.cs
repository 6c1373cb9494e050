/*
 * Defines the enumerations for outputs, reporting protocols, console types, zone wiring scheme
 * images, signal groups, loop types and zone functions. Members of every enum here except
 * SchemeImages carry a System.ComponentModel Description attribute holding Russian display text,
 * which code reading that attribute can show instead of the member name. The byte-backed enums
 * give explicit numbers, so their values stay fixed whatever the member order. The int enums
 * without explicit numbers count from 0 in declaration order, so inserting or reordering a member
 * there changes the value of every later member.
 */
using System.ComponentModel;

namespace Fiber.Service
{
    /// <summary>
    /// Byte-backed, so each value fits in one byte. Local is 0 here, whereas TypeLoop.Local is 1,
    /// so casting between these two enums by number does not keep the meaning.
    /// </summary>
    public enum OutType : byte
    {
        [Description("Проводной")]
        Local = 0,

        [Description("Беспроводной")]
        Wireless = 1
    }

    /// <summary>
    /// Списк предопределенных типов выхода
    /// </summary>
    public enum PresetOutType : byte
    {
        /// <summary>
        /// Other is 0, the default of a PresetOutType field, and its description is just a dash.
        /// </summary>
        [Description("-")]
        Other = 0,

        [Description("Выносной индикатор")]
        Indicator = 1,

        [Description("Пожарное табло")]
        Fire = 2,

        [Description("Охранная сирена")]
        SecSiren = 3,

        [Description("Пожарная сирена")]
        FireSiren = 4,

        [Description("Охранно-пожарная сирена")]
        CommSiren = 5
    }

    /// <summary>
    /// Тип протокола передачи на ПЦН.
    /// </summary>
    public enum ProtoType : byte
    {
        [Description("Нет")]
        NoneProto = 0,

        [Description("Surguard")]
        SurgardProto = 1,

        [Description("Surguard Extended")]
        SurExtendProto = 2,

        [Description("Surguard Long")]
        SurLongProto = 3,

        [Description("Планар")]
        PlanarProto = 4,

        [Description("SIA")]
        SIAProto = 5,

        [Description("ContactID")]
        ContactIDProto = 6,

        /// <summary>
        /// Values 7 and 8 are skipped, so casting a byte of 7 or 8 to ProtoType yields a value with
        /// no named member; TFTP and HTTP sit at 9 and 10.
        /// </summary>
        [Description("TFTP")]
        TftpProtoType = 9,

        [Description("HTTP")]
        HttpProtoType = 10
    }

    /// <summary>
    /// Тип пульта
    /// </summary>
    public enum PultType : byte
    {
        /// <summary>
        /// "СКС-10" RS485
        /// </summary>
        [Description("СКС-10 (RS485)")]
        PultTypeSKS10 = 0,

        /// <summary>
        /// "СКС-10Р" RS485
        /// </summary>
        [Description("СКС-10Р (RS485)")]
        PultTypeSKS10R = 1,

        /// <summary>
        /// "ПС-25" RS485
        /// </summary>
        [Description("ПС-25 (RS485)")]
        PultTypePS25 = 2,

        /// <summary>
        /// "ПС-24" RS232
        /// </summary>
        [Description("ПС-24 (RS232)")]
        PultTypePS24 = 3
    }

    /// <summary>
    /// Список изображений схем подключения зон
    /// </summary>
    public enum SchemeImages
    {
        /// <summary>
        /// No explicit numbers are given, so members count up from 0 in order: GuardSingleOpen is 0
        /// and TechSingleCloseSimple is 22.
        /// </summary>
        GuardSingleOpen,
        GuardSingleOpenSimple,
        GuardSingleClose,
        GuardSingleCloseSimple,

        GuardDoubleSeriesOpenOpen,
        GuardDoubleSeriesOpenClose,
        GuardDoubleSeriesCloseOpen,
        GuardDoubleSeriesCloseClose,

        GuardDoubleParallelOpenOpen,
        GuardDoubleParallelOpenClose,
        GuardDoubleParallelCloseOpen,
        GuardDoubleParallelCloseClose,

        FireSingleHeat,
        FireSingleSmoke,

        FireDoubleHeat,
        FireDoubleSmoke,

        FireCombine,
        FireManualBut,

        Tech,
        TechSingleOpen,
        TechSingleOpenSimple,
        TechSingleClose,
        TechSingleCloseSimple,

        /// <summary>
        /// These NoR members follow all the others, so they take 23 to 30 and the earlier members
        /// keep 0 to 22; adding new members at the end likewise leaves existing values unchanged.
        /// </summary>
        GuardDoubleSeriesOpenOpenNoR,
        GuardDoubleSeriesOpenCloseNoR,
        GuardDoubleSeriesCloseOpenNoR,
        GuardDoubleSeriesCloseCloseNoR,

        GuardDoubleParallelOpenOpenNoR,
        GuardDoubleParallelOpenCloseNoR,
        GuardDoubleParallelCloseOpenNoR,
        GuardDoubleParallelCloseCloseNoR
    }

    /// <summary>
    /// Группы тревожных сообщений
    /// </summary>
    public enum SignalGroup
    {
        /// <summary>
        /// All is 0, the default value of a SignalGroup field, so an unset group reads as All.
        /// </summary>
        [Description("Все")]
        All,
        [Description("Тревоги")]
        Alarm,
        [Description("Технологические")]
        Tech,
        [Description("Охранные")]
        Guard,
        [Description("Неисправности")]
        Fault,
        [Description("Постановки/снятия")]
        Armed
    }

    /// <summary>
    /// Типы шлейфов
    /// </summary>
    public enum TypeLoop
    {
        /// <summary>
        /// Passiv is 0, so a default TypeLoop is the disabled state.
        /// </summary>
        [Description("Отключен")]
        Passiv,
        [Description("Проводной")]
        Local,
        [Description("Беспроводной")]
        Wireless,
        [Description("Системный")]
        Sys
    }

    /// <summary>
    /// Функция зоны для пожарного шлейфа 
    /// </summary>
    public enum ZoneFireType
    {
        [Description("Зона пожарная")]
        ZoneFireLoop,
        [Description("Кнопка Пожар")]
        ZoneFireButton
    }

    /// <summary>
    /// Функция зоны для охранного шлейфа
    /// </summary>
    public enum ZoneGuardType
    {
        /// <summary>
        /// ZoneFromDelay is 0, so a default ZoneGuardType is the delayed zone.
        /// </summary>
        [Description("Зона с задержкой (входная дверь)")]
        ZoneFromDelay,
        [Description("Проходная")]
        ZoneInterior,
        [Description("Быстрая зона/Периметр")]
        ZoneFast,
        [Description("24х часовая зона")]
        ZoneHours24,
        [Description("Постановка переключением (нарушение-снятие)")]
        ZoneFastArmSwitch,
        [Description("Постановка переключением (нарушение-постановка)")]
        ZoneFastArmSwitchStat,
        [Description("Кнопка 'Постановка на охрану'")]
        ZoneFastArmed,
        [Description("Кнопка 'Снятие с охраны'")]
        ZoneFastDisarmed,
        [Description("Кнопка 'Тревога'")]
        ZoneAlarmButton,
        [Description("Вход 'Отметка на объекте'")]
        ZoneMarcer
    }

    /// <summary>
    /// Функция зоны для технологического шлейфа
    /// </summary>
    public enum ZoneTechnoType
    {
        [Description("Контроль питания ИБП")]
        ZonePowerAlarmUPS,
        [Description("Контроль аккумулятора ИБП")]
        ZoneAccumAlarmUPS,
        [Description("Кнопка медицинской тревоги")]
        ZonePersonalEmergency,
        [Description("Датчик протечки воды")]
        ZoneWaterLeakage,
        [Description("Датчик утечки газа")]
        ZoneGasDetected,
        [Description("Контроль температуры")]
        ZoneTempControl
    }

    /// <summary>
    /// Типы зон для пульта
    /// </summary>
    public enum ZoneType
    {
        [Description("Охранная")]
        ZoneTypeGuard,
        [Description("Пожарная")]
        ZoneTypeFire,
        [Description("Технологическая")]
        ZoneTypeTechno
    }
}
