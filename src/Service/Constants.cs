using System.ComponentModel;
using System.Threading.Tasks;

namespace Fiber.Service
{
    /// <summary>
    /// Перечисление уровней доступа к полю конфигурации для пользователей бесплатного ПО
    /// </summary>
    public enum AccessType : int
    {
        /// <summary>
        /// Общие конфигурации
        /// </summary>
        Common = 0,
        /// <summary>
        /// Только чтение
        /// </summary>
        ReadConf = 1,
        /// <summary>
        /// Чтение/запись
        /// </summary>
        WriteConf = 2,
        /// <summary>
        /// Удаленное конфигурирование
        /// </summary>
        NetSettings = 3,
        /// <summary>
        /// Только платное ПО
        /// </summary>
        Journal = 4,
        /// <summary>
        /// Только платное ПО
        /// </summary>
        Tech = 5,
        /// <summary>
        /// Только платное ПО
        /// </summary>
        Manager = 6,
        /// <summary>
        /// Список подключенных устройств
        /// </summary>
        DevList = 7,
        /// <summary>
        /// Только чтение/запись
        /// </summary>
        DBEdit = 8
    }

    /// <summary>
    /// Values are implicit, from 0 (Obj) to 17 (All). Inserting an entry shifts every later value,
    /// including All, for any code that stores or compares these numbers.
    /// </summary>
    public enum Blocks
    {
        [Description("Объект")] Obj,
        [Description("Коммуникатор")] MS,
        [Description("GSM")] Gsm,
        [Description("Ethernet")] Eth,
        [Description("Разделы")] Part,
        [Description("Входы")] Sh,
        [Description("Зоны охраны")] Zone,
        [Description("Пользователи")] Users,
        /// <summary>
        /// Выходы ВБЭ
        /// </summary>
        [Description("Выходы")] Out,
        /// <summary>
        /// A doc comment sits above Out but not above this or the following entries. These are
        /// still numbered in sequence, Mod being 9.
        /// </summary>
        [Description("Основной прибор")] Mod,
        [Description("Пульты")] Pult,
        [Description("Расширители портов")] IOExtendersModules,
        [Description("Беспроводная система")] Wrls,
        [Description("Беспроводные датчики")] Sens,
        [Description("Удаленное конф.")] Remote,
        [Description("Прочее")] Other,
        [Description("Wifi")] Wifi,
        [Description("Все")] All
    }

    /// <summary>
    /// NoConnect is 0, so an unset ConnectType means not connected. USB is 1 and Web is 2.
    /// </summary>
    public enum ConnectType : int
    {
        /// <summary>
        /// Не подключен
        /// </summary>
        [Description("Нет")] NoConnect = 0,         
        /// <summary>
        /// USB кабель
        /// </summary>
        [Description("USB кабель")] USB,           
        /// <summary>
        /// Сеть интернет
        /// </summary>
        [Description("Сеть интернет")] Web,
             
    }

    /// <summary>
    /// Перечисление доступных устройств
    /// </summary>
    public enum DeviceType : int
    {
        /// <summary>
        /// Не подключен
        /// </summary>
        [Description("Нет")] NoDevice = 0,   
        /// <summary>
        /// Планар ОП-4-GSM
        /// </summary>
        [Description("Планар ОП-4-GSM")] OP4Gsm, 
        /// <summary>
        /// Планар ОП-4-GSM-ETH 
        /// </summary>
        [Description("Планар ОП-4-GSM-ETH")] OP4GsmEth,
        /// <summary>
        /// Планар ОП-4-GSM-V2
        /// </summary>
        [Description("Планар ОП-4-GSM-V2")] OP4GsmV2,
        /// <summary>
        /// Планар ОП-4-GSM-V2-ETH
        /// </summary>
        [Description("Планар ОП-4-GSM-V2-ETH")] OP4GsmV2Eth,
        /// <summary>
        /// Планар ОП-4-GSM-Compact
        /// </summary>
        [Description("Планар ОП-4-GSM-Compact")] OP4GsmCompact,
        /// <summary>
        /// Планар ОП-4-GSM-Compact-ETH 
        /// </summary>
        [Description("Планар ОП-4-GSM-Compact-ETH")] OP4GsmCompactEth,
    }

    // Стандартный ряд резисторов E24
    public enum E24 : int
    {
        /// <summary>
        /// 3.6 кОм
        /// </summary>
        [Description("3.6 кОм")] R3k6 = 3600,         
        /// <summary>
        /// 3.9 кОм
        /// </summary>
        [Description("3.9 кОм")] R3k9 = 3900,
        /// <summary>
        /// 4.3 кОм
        /// </summary>
        [Description("4.3 кОм")] R4k3 = 4300,
        /// <summary>
        /// 4.7 кОм
        /// </summary>
        [Description("4.7 кОм")] R4k7 = 4700,
        /// <summary>
        /// 5.1 кОм
        /// </summary>
        [Description("5.1 кОм")] R5k1 = 5100,
        /// <summary>
        /// 5.6 кОм
        /// </summary>
        [Description("5.6 кОм")] R5k6 = 5600,
        /// <summary>
        /// 6.2 кОм
        /// </summary>
        [Description("6.2 кОм")] R6k2 = 6200,
        /// <summary>
        /// 6.8 кОм
        /// </summary>
        [Description("6.8 кОм")] R6k8 = 6800,
        /// <summary>
        /// 7.5 кОм
        /// </summary>
        [Description("7.5 кОм")] R7k5 = 7500,
        /// <summary>
        /// 8.2 кОм
        /// </summary>
        [Description("8.2 кОм")] R8k2 = 8200,
        /// <summary>
        /// 9.1 кОм
        /// </summary>
        [Description("9.1 кОм")] R9k1 = 9100,
        /// <summary>
        /// 10 кОм
        /// </summary>
        [Description(" 10 кОм")] R10k0 = 10000,
        /// <summary>
        /// 11 кОм
        /// </summary>
        [Description(" 11 кОм")] R11k0 = 11000,
        /// <summary>
        /// 12 кОм
        /// </summary>
        [Description(" 12 кОм")] R12k0 = 12000,
    }

    /// <summary>
    /// The three alarm values form a two-bit set: 1 is threshold 1, 2 is threshold 2 and 3 (1 | 2)
    /// is both. All three share the description "Сработка", so the text alone cannot tell them
    /// apart.
    /// </summary>
    public enum FireLoopStat : int
    {
        /// <summary>
        /// Сработка нормальная
        /// </summary>
        [Description("Восстановлен")] LoopFireStatNorm = 0,  
        /// <summary>
        /// Сработка 1 порога
        /// </summary>
        [Description("Сработка")] LoopFireStatAlarm1 = 1,   
        /// <summary>
        /// Сработка 2 порога
        /// </summary>
        [Description("Сработка")] LoopFireStatAlarm2 = 2,   
        /// <summary>
        /// Сработка 1 и 2 порога
        /// </summary>
        [Description("Сработка")] LoopFireStatAlarm12 = 3,  
        /// <summary>
        /// Короткое замыкание
        /// </summary>
        [Description("Коротко замкнут")] LoopFireStatClose = 4,     
        /// <summary>
        /// Обрыв
        /// </summary>
        [Description("Обрыв")] LoopFireStatOpen = 5,       
        /// <summary>
        /// Состояние Внимание
        /// </summary>
        [Description("Внимание")] LoopFireStatAttention = 6, 
        /// <summary>
        /// Состояние Ожидание
        /// </summary>
        [Description("Ожидание")] LoopFireStatWait = 7,     
        /// <summary>
        /// Состояние после сброса ПС
        /// </summary>
        [Description("Сброс")] LoopFireStatReset = 8,       
        /// <summary>
        /// Ошибка
        /// </summary>
        [Description("Ошибка")] LoopFireStatError = -1
    }

    /// <summary>
    /// Values are implicit, from 0 to 8, in the order the entries appear. Inserting a state
    /// renumbers everything after it.
    /// </summary>
    public enum GSMModuleStat : byte
    {
        /// <summary>
        /// Выключение
        /// </summary>
        [Description("Выключение...")] gsm_modul_poweredOff = 0,
        /// <summary>
        /// Включение
        /// </summary>
        [Description("Включение...")] gsm_modul_poweredOn,
        /// <summary>
        /// Чтение симки
        /// </summary>
        [Description("Чтение sim карты...")] gsm_modul_readingSim,
        /// <summary>
        /// Регистрация в сети
        /// </summary>
        [Description("Регистрация в сети GSM...")] gsm_modul_regInNetwork,
        /// <summary>
        /// Регистрация в GPRS	
        /// </summary>
        [Description("Регистрация в GPRS...")] gsm_modul_regInGprs,
        /// <summary>
        /// Регистрация в GPRS прошла успешно
        /// </summary>
        [Description("Подключено к GPRS")] gsm_modul_conToGprs,
        /// <summary>
        /// Закрытие всех соединений
        /// </summary>
        [Description("Закрытие соединений...")] gsm_modul_closed_all,
        /// <summary>
        /// Ошибка
        /// </summary>
        [Description("Ошибка")] gsm_modul_error,
        /// <summary>
        /// Для отладок модема
        /// </summary>
        [Description("Отладка")] gsm_modul_debug,
    }

    /// <summary>
    /// For values 1 to 4, subtracting 1 gives two bits, going by the descriptions: bit 0 set means
    /// A is open and bit 1 set means B is open. For example, 3 − 1 = 2 means A closed and B open. 0
    /// and 5 are the short and break states outside that range.
    /// </summary>
    public enum GuardDoublLoopStat : int
    {
        /// <summary>
        /// Короткое замыкание
        /// </summary>
        [Description("Короткое замыкание")] LoopDoublClose = 0,  
        /// <summary>
        /// A-Замкнут, B-Замкнут
        /// </summary>
        [Description("A-Замкнут, B-Замкнут")] LoopDoubl2Cl1Cl,      
        /// <summary>
        /// A-Разомкнут, B-Замкнут
        /// </summary>
        [Description("A-Разомкнут, B-Замкнут")] LoopDoubl2Cl1Op,     
        /// <summary>
        /// A-Замкнут, B-Разомкнут
        /// </summary>
        [Description("A-Замкнут, B-Разомкнут")] LoopDoubl2Op1Cl,     
        /// <summary>
        /// A-Разомкнут, B-Разомкнут
        /// </summary>
        [Description("A-Разомкнут, B-Разомкнут")] LoopDoubl2Op1Op,   
        /// <summary>
        /// Обрыв
        /// </summary>
        [Description("Обрыв")] LoopDoublOpen      
    }

    // Состояния шлейфов охрана
    public enum GuardLoopStat : int
    {
        /// <summary>
        /// Сработка нормальная
        /// </summary>
        [Description("Восстановлен")] LoopGuardStatNorm = 0, 
        /// <summary>
        /// Сработка A
        /// </summary>
        [Description("Сработка A")] LoopGuardStatAlarm1,     
        /// <summary>
        /// Сработка B
        /// </summary>
        [Description("Сработка B")] LoopGuardStatAlarm2,     
        /// <summary>
        /// Сработка A B
        /// </summary>
        [Description("Сработка A и B")] LoopGuardStatAlarm12,   
        /// <summary>
        /// Короткое замыкание
        /// </summary>
        [Description("Коротко замкнут")] LoopGuardStatClose,    
        /// <summary>
        /// Обрыв
        /// </summary>
        [Description("Обрыв")] LoopGuardStatOpen,        
        /// <summary>
        /// Состояние Ожидание
        /// </summary>
        [Description("Ожидание")] LoopGuardStatWait,       
        /// <summary>
        /// Калибровка
        /// </summary>
        [Description("Калибровка")] LoopGuardStatCalibr,     
        /// <summary>
		/// Ошибка
		/// </summary>
		[Description("Ошибка")] LoopStatError = -1        
    }

    /// <summary>
    /// Values are implicit, from 0 to 12. WirelessInterface is last at 12, and inserting before it
    /// shifts it.
    /// </summary>
    public enum InterfaceType : byte
    {
        /// <summary>
        /// Интерфейс для связи с ПО отключен
        /// </summary>
        [Description("Отключен")] NoneInterface = 0,    
        /// <summary>
        /// Интерфейс Ethernet для связи с ПО
        /// </summary>
        [Description("Ethernet")] EthernetInterface,    
        /// <summary>
        /// Интерфейс GSM для связи с ПО
        /// </summary>
        [Description("GSM")] GSMInterface,          
        /// <summary>
        /// Интерфейс GPRS для связи с ПО
        /// </summary>
        [Description("GPRS")] GPRSInterface,           
        /// <summary>
        /// Интерфейс SMS для связи с ПО
        /// </summary>
        [Description("SMS")] SMSInterface,            
        /// <summary>
        /// Интерфейс звонок по модему для связи с ПО и IVR
        /// </summary>
        [Description("CSD")] CsdInterface,            
        /// <summary>
        /// Интерфейс WIFi для связи с ПО
        /// </summary>
        [Description("Wi-Fi")] WIFIInterface,           
        /// <summary>
        /// Интерфейс 868 для связи с беспроводными устройствами
        /// </summary>
        [Description("Radio")] RadioInterface,             
        /// <summary>
        /// Интерфейс 485 для связи с ПО
        /// </summary>
        [Description("RS485")] RS485Interface,             
        /// <summary>
        /// Интерфейс USB для связи с ПО
        /// </summary>
        [Description("USB")] USBInterface,             
        /// <summary>
        /// Интерфейс PS-24
        /// </summary>
        [Description("PS24")] PS24Interface,            
        /// <summary>
        /// Интерфейс 1-Wire
        /// </summary>
        [Description("1-Wire")] OneWireInterface,          
        /// <summary>
        /// Беспроводное устройство
        /// </summary>
        [Description("Wireless")] WirelessInterface
    }

    /// <summary>
    /// The entries follow the order of a link's life, from 0 (off) to 5 (closed). The values are
    /// implicit, so that order is also their numbering.
    /// </summary>
    public enum IntfStat : byte
    {
        /// <summary>
        /// Отключен
        /// </summary>
        [Description("Отключен")] Intf_None = 0,
        /// <summary>
        /// Подключен к сети
        /// </summary>
        [Description("Подключен к сети")] Intf_Link,
        /// <summary>
        /// Соеденение с сервером
        /// </summary>
        [Description("Соединение с сервером...")] Intf_Opened,
        /// <summary>
        /// Готов к отправке данных
        /// </summary>
        [Description("Готов к отправке данных")] Intf_Ready,
        /// <summary>
        /// Отправка данных
        /// </summary>
        [Description("Отправка данных")] Intf_Send,
        /// <summary>
        /// Соеденение закрыто
        /// </summary>
        [Description("Соединение закрыто")] Intf_Closed
    }

    /// <summary>
    /// Each "off" value is its "on" counterpart plus 3. For example, light on is 1 and light off is
    /// 4.
    /// </summary>
    public enum LadogaIndicationType : int
    {
        l_rk_recognition_indicat_on = 0,
        l_rk_light_indicat_on = 1,
        l_rk_sound_indicat_on = 2,

        l_rk_recognition_indicat_off = 3,
        l_rk_light_indicat_off = 4,
        l_rk_sound_indicat_off = 5
    }

    /// <summary>
    /// These values differ from LevelAccessView for the same names. For example, Installer is 10
    /// here but 1 there, and Room1 is 1 here but 6 there. Convert between the two by name, never by
    /// casting the number.
    /// </summary>
    public enum LevelAccess : byte
    {
        /// <summary>
        /// Нет прав
        /// </summary>
        [Description("Нет")] No = 0,
        /// <summary>
        /// Управление 1-й охранной зоной
        /// </summary>
        [Description("Доступ в помещ. 1")] Room1 = 1,
        /// <summary>
        /// Управление 2-й охранной зоной
        /// </summary>
        [Description("Доступ в помещ. 2")] Room2 = 2,
        /// <summary>
        /// Управление 3-й охранной зоной
        /// </summary>
        [Description("Доступ в помещ. 3")] Room3 = 3,
        /// <summary>
        /// Управление 4-й охранной зоной
        /// </summary>
        [Description("Доступ в помещ. 4")] Room4 = 4,
        /// <summary>
        /// Сброс маркера
        /// </summary>
        [Description("Сброс тревог")] Marker = 5,
        /// <summary>
        /// Управление 24-х часовыми зонами
        /// </summary>
        [Description("Управление 24х зонами")] Control24x = 6,
        /// <summary>
        /// Пользовательский код
        /// </summary>
        [Description("Пользователь")] User = 7,
        /// <summary>
        /// Пользовательский код "Тихая тревога"
        /// </summary>
        [Description("Код тихой тревоги")] Silent = 8,
        /// <summary>
        /// Код мастера
        /// </summary>
        [Description("Мастер")] Master = 9,
        /// <summary>
        /// Код инсталятора
        /// </summary>
        [Description("Установщик")] Installer = 10,
        /// <summary>
        /// Код администратора
        /// </summary>

        [Description("Администратор")] Admin = 11,
    }

    /// <summary>
    /// The Room entries are shown as "Событие N", not as room access as in LevelAccess. Only the
    /// display text differs, not the member names.
    /// </summary>
    public enum LevelAccessView : byte
    {
        /// <summary>
        /// Пользовательский код
        /// </summary>
        [Description("Пользователь")] User = 0,
        /// <summary>
        /// Код техника
        /// </summary>

        [Description("Техник")] Installer = 1,
        /// <summary>
        /// Код администратора
        /// </summary>
        [Description("Администратор")] Admin = 2,
        /// <summary>
        /// Пользовательский код "Тихая тревога"
        /// </summary>

        [Description("Пользователь 'Тихая тревога'")] Silent = 3,
        /// <summary>
        /// Управление 24х зонами
        /// </summary>
        [Description("Управление 24х зонами")] Control24x = 4,
        /// <summary>
        /// Сброс маркера
        /// </summary>
        [Description("Сброс тревог")] Marker = 5,
        /// <summary>
        /// Управление 1-й охранной зоной
        /// </summary>
        [Description("Событие 1")] Room1 = 6,
        /// <summary>
        /// Управление 2-й охранной зоной
        /// </summary>
        [Description("Событие 2")] Room2 = 7,
        /// <summary>
        /// Управление 3-й охранной зоной
        /// </summary>
        [Description("Событие 3")] Room3 = 8,
        /// <summary>
        /// Управление 4-й охранной зоной
        /// </summary>
        [Description("Событие 4")] Room4 = 9,
    }

    /// <summary>
    /// Parallel is 0 and is the default for an unset scheme.
    /// </summary>
    public enum LoopDoubleScheme : int
    {
        /// <summary>
        /// Паралельная схема удвоения
        /// </summary>
        [Description("Паралельная")] Parallel = 0,
        /// <summary>
        /// Последовательная схема удвоения
        /// </summary>
        [Description("Последовательная")] Series = 1  
    }

    /// <summary>
    /// Single is 0 and doubled is 1, the same numbering as LoopPreTypeTeh.
    /// </summary>
    public enum LoopPreTypeDoubl : int
    {
        /// <summary>
        /// Без удвоения
        /// </summary>
        [Description("Без удвоения")] LoopGuardSingl = 0,     
        /// <summary>
        /// C удвоением
        /// </summary>
        [Description("С удвоением")] LoopGuardDoubl = 1        
    }

    /// <summary>
    /// The NC or NO marking in parentheses is part of the display text. Values are explicit, from 0
    /// to 5.
    /// </summary>
    public enum LoopPreTypeFire : int
    {
        /// <summary>
        /// Дымовой двухпороговый
        /// </summary>
        [Description("Дымовой двухпороговый (НР)")] LoopFireSmoke2Th = 0,
        /// <summary>
        /// Дымовой однопороговый
        /// </summary>
        [Description("Дымовой однопороговый (НР)")] LoopFireSmoke1Th = 1,
        /// <summary>
        /// Комбинированный однопороговый
        /// </summary>
        [Description("Комбинированный однопороговый (НЗ и НР)")] LoopFireSmokeHeat1Th = 2,
        /// <summary>
        /// Тепловой двухпороговый
        /// </summary>
        [Description("Тепловой двухпороговый (НЗ)")] LoopFireHeat2Th = 3,
        /// <summary>
        /// Тепловой однопороговый
        /// </summary>
        [Description("Тепловой однопороговый (НЗ)")] LoopFireHeat1Th = 4,
        /// <summary>
        /// Ручной извещатель
        /// </summary>
        [Description("Ручной извещатель")] LoopFireManual = 5        
    }

    /// <summary>
    /// The numbering matches LoopPreTypeDoubl, with 0 single and 1 doubled.
    /// </summary>
    public enum LoopPreTypeTeh : int
    {
        /// <summary>
        /// Без удвоения
        /// </summary>
        [Description("Без удвоения")] LoopTechnoSingl = 0,    
        /// <summary>
        /// C удвоением
        /// </summary>
        [Description("C удвоением")] LoopTechnoDoubl = 1       
    }

    /// <summary>
    /// LoopTechno is 2 here and in both non-fire enums below, so a value cast between them keeps
    /// its meaning.
    /// </summary>
    public enum LoopType : int
    {
        /// <summary>
        /// Охранный шлейф
        /// </summary>
        [Description("Охранный")] LoopGuard = 0,    
        /// <summary>
        /// Пожарный шлейф
        /// </summary>
        [Description("Пожарный")] LoopFire = 1,     
        /// <summary>
        /// Технологический шлейф
        /// </summary>
        [Description("Технологический")] LoopTechno = 2
    }

    /// <summary>
    /// Fire (1) is left out, but LoopTechno keeps the value 2 so it lines up with LoopType. The
    /// result is a gap at 1.
    /// </summary>
    public enum LoopTypeNoFire : int
    {
        /// <summary>
        /// Охранный шлейф
        /// </summary>
        [Description("Охранный")] LoopGuard = 0,    
        /// <summary>
        /// Технологический шлейф
        /// </summary>
        [Description("Технологический")] LoopTechno = 2
    }

    /// <summary>
    /// This has the same members and values as LoopTypeNoFire, so a value is valid in either.
    /// </summary>
    public enum LoopTypeNotFire : int
    {
        /// <summary>
        /// Охранный шлейф
        /// </summary>
        [Description("Охранный")] LoopGuard = 0,    
        /// <summary>
        /// Технологический шлейф
        /// </summary>
        [Description("Технологический")] LoopTechno = 2
    }

    /// <summary>
    /// The first three values are explicit. The rest continue implicitly: Lin is 3, AstraM is 4 and
    /// Ladoga is 5.
    /// </summary>
    public enum ModeRs485 : byte
    {
        /// <summary>
        /// Выключен
        /// </summary>
        [Description("Нет")] RS485ModeNone = 0,
        /// <summary>
        /// Протокол Планар
        /// </summary>
        [Description("Планар")] RS485ModePlanar = 1,
        /// <summary>
        /// Протокол Планар ускоренный
        /// </summary>
        [Description("Планар. Быстрый.")] RS485ModePlanarFast = 2,
        /// <summary>
        /// Лин из Астра-РИМ
        /// </summary>
        [Description("Астра РИМ")] RS485ModeLin,
        /// <summary>
        /// Астра - М
        /// </summary>
        [Description("Астра - М")] RS485ModeAstraM,
        /// <summary>
        /// Ладога
        /// </summary>
        [Description("Ладога - РК")] RS485ModeLadoga
    }
    
    /// <summary>
    /// Values are implicit, from 0 (OP4) to 8 (Pult4). The trailing comments describe each
    /// model's outputs or role.
    /// </summary>
    public enum ModuleType : byte
    {
        [Description("OП-4-GSM")] OP4 = 0,        // 4 выхода
        [Description("ОП-16л")] OP16L,      // 16 выходов
        [Description("СКС-10Р")] SKS10R,     // 10 выходов
        [Description("СКС-100")] SKS100,     // 2 выхода
        [Description("OП-4-Ext")] OP4Ext,     // расширитель портов
        [Description("OП-4-Ethernet")] OP4Eth,     // GSM, Ethernet
        [Description("OП-4-Compact")] OP4Compact,  // 2 выхода
        [Description("Пульт-8")] Pult8,
        [Description("Пульт-4")] Pult4,
    }

    /// <summary>
    /// Перечисление протоколов по которым может работать интерфейс ЭРТОС И
    /// </summary>
    public enum NetProtocol : byte
    {
        /// <summary>
        /// Не определен
        /// </summary>
        [Description("Нет")] None = 0,
        /// <summary>
        /// Дейтаграмный протокол
        /// </summary>
        [Description("UDP")] UDP,
        /// <summary>
        /// Потоковый протокол
        /// </summary>
        [Description("TCP")] TCP,
    }

    /// <summary>
    /// Настройка выходов прибора ОП. 2-й байт - тип события. 
    /// </summary>
    public enum OutEvents : byte
    {
        /// <summary>
        /// Раздел на тревоге
        /// </summary>
        [Description("Тревога в разделе                          ")] shadow_alarm = 0,
        /// <summary>
        /// Values follow from the first entry being 0, so each line here is one more than the line
        /// above, and this entry is 1. The padding spaces belong to the display strings and show
        /// wherever the text is shown unchanged.
        /// </summary>
        [Description("У раздела включен звуковой (отключ.) пожарный сигнал...")] shadow_fire_alarm_sound,
        [Description("У раздела включен световой (неотключ.) пожарный сигнал...")] shadow_fire_alarm_light,
        [Description("Состояние возможной пожарной тревоги раздела...    ")] shadow_fire_attention,
        [Description("Состояние неохранной тревоги раздела...    ")] shadow_techno_alert,
        [Description("Тревога на объекте                         ")] shadow_total_alarm,
        [Description("На объекте включен звуковой (отключ.) пожарный сигнал...")] shadow_total_fire_alarm_sound,
        [Description("На объекте включен световой (неотключ.) пожарный сигнал...")] shadow_total_fire_alarm_light,
        [Description("На объекте состояние возможной пожарной тревоги ...")] shadow_total_fire_attention,
        [Description("Состояние неохранной тревоги объекта...    ")] shadow_total_techno_alert,
        [Description("Нажата тревожная кнопка                    ")] shadow_alarm_key,
        [Description("Нажата пожарная кнопка                     ")] shadow_fire_key,
        [Description("Требуется медицинская помощь...            ")] shadow_part_personal_emergency,
        [Description("В разделе были сработки за период охраны... ")] shadow_hist_work,
        [Description("Идет охрана раздела...                     ")] shadow_guard,
        [Description("Постановка раздела на охрану               ")] shadow_armed,
        [Description("Снятие раздела с охраны                    ")] shadow_disarmed,
        [Description("Неудача постановки раздела на охрану       ")] shadow_error_armed,
        [Description("Идет отсчет задержки на вход...            ")] shadow_entry_delay,
        [Description("Идет отсчет задержки на выход...           ")] shadow_exit_delay,
        [Description("Считан электронный ключ                    ")] shadow_read_dallas,
        [Description("Предупреждение о возможной блокировке за неуплату... ")] shadow_warning_armed_lock,
        [Description("Неудача постановки (заблокировано за неуплату)")] shadow_armed_lock,
        [Description("Неисправны охранные зоны раздела...         ")] shadow_error_guard_zone,
        [Description("Неисправны пожарные зоны раздела...         ")] shadow_error_fire_zone,
        [Description("Неисправны охранные зоны объекта...         ")] shadow_total_error_guard_zone,
        [Description("Неисправны пожарные зоны объекта...         ")] shadow_total_error_fire_zone,
        [Description("Идет удаленное управление выходом...        ")] shadow_control_out,
        [Description("Открыт тампер корпуса прибора...           ")] shadow_tamper_fault,
        [Description("Разряжены батареи беспроводных датчиков... ")] shadow_battery_fault,
        [Description("Отсутствует сетевое питание ИБП....        ")] shadow_part_ac_loss_ups,
        [Description("Разряжен или неисправен аккумулятор ИБП... ")] shadow_part_low_battery_ups,
        [Description("Есть утечка воды...                        ")] shadow_part_water_leakage,
        [Description("Есть утечка газа...                        ")] shadow_part_gas_detected,
        [Description("Температура вне нормы...                   ")] shadow_part_temperature_thr,
        [Description("Открытие двери                             ")] shadow_open_door,
        /// <summary>
        /// shadow_open_zone is 36, and the eight zone entries follow it. "Zone open" for zone n is
        /// 37 + n, so zone 1 is 38 and zone 8 is 45.
        /// </summary>
        [Description("Есть открытые зоны...                      ")] shadow_open_zone,
        [Description("Все 24x зоны охраняются...                      ")] shadow_active24x_zone,
        [Description("Открыта зона 1...                          ")] shadow_stat_zone_1,
        [Description("Открыта зона 2...                          ")] shadow_stat_zone_2,
        [Description("Открыта зона 3...                          ")] shadow_stat_zone_3,
        [Description("Открыта зона 4...                          ")] shadow_stat_zone_4,
        [Description("Открыта зона 5...                          ")] shadow_stat_zone_5,
        [Description("Открыта зона 6...                          ")] shadow_stat_zone_6,
        [Description("Открыта зона 7...                          ")] shadow_stat_zone_7,
        [Description("Открыта зона 8...                          ")] shadow_stat_zone_8,
        /// <summary>
        /// A failed arming caused by zone n is 45 + n, so zone 1 is 46 and zone 8 is 53.
        /// </summary>
        [Description("Неудача постановки (открыта зона 1)        ")] shadow_error_armed_zone_1,
        [Description("Неудача постановки (открыта зона 2)        ")] shadow_error_armed_zone_2,
        [Description("Неудача постановки (открыта зона 3)        ")] shadow_error_armed_zone_3,
        [Description("Неудача постановки (открыта зона 4)        ")] shadow_error_armed_zone_4,
        [Description("Неудача постановки (открыта зона 5)        ")] shadow_error_armed_zone_5,
        [Description("Неудача постановки (открыта зона 6)        ")] shadow_error_armed_zone_6,
        [Description("Неудача постановки (открыта зона 7)        ")] shadow_error_armed_zone_7,
        [Description("Неудача постановки (открыта зона 8)        ")] shadow_error_armed_zone_8,
        /// <summary>
        /// Event n is 53 + n, so event 1 is 54 and event 4 is 57, the last value. That gives 58
        /// values in all, well within a byte.
        /// </summary>
        [Description("Событие 1                                  ")] shadow_acc_in_plac_1,
        [Description("Событие 2                                  ")] shadow_acc_in_plac_2,
        [Description("Событие 3                                  ")] shadow_acc_in_plac_3,
        [Description("Событие 4                                  ")] shadow_acc_in_plac_4
    }

    /// <summary>
    /// Only Out1 carries AmbientValue(true). What the flag does is decided by the code that reads
    /// the attribute.
    /// </summary>
    public enum OutNamesOP16L : int
    {
        [AmbientValue(true), Description("Реле 1")]
        Out1 = 0,
        [Description("Out2")] Out2 = 1,
        [Description("Out3")] Out3 = 2,
        [Description("Out4")] Out4 = 3,
        [Description("Out5")] Out5 = 4,
    }

    /// <summary>
    /// Neither output here carries AmbientValue, unlike the other output name lists.
    /// </summary>
    public enum OutNamesOP3T : int
    {
        [Description("OK1")] Out1 = 0,
        [Description("OK2")] Out2 = 1,
    }

    /// <summary>
    /// Only Out5, the "ПО" output, is flagged with AmbientValue(true). Out6 is the relay at index
    /// 5.
    /// </summary>
    public enum OutNamesOP4 : int
    {
        [Description("L1")] Out1 = 0,
        [Description("L2")] Out2 = 1,
        [Description("L3")] Out3 = 2,
        [Description("L4")] Out4 = 3,
        [AmbientValue(true), Description("ПО")]
        Out5 = 4,
        [Description("Реле 1")] Out6 = 5
    }

    /// <summary>
    /// Only Out1 is flagged, in the same way as in the OP16L list.
    /// </summary>
    public enum OutNamesSKS100 : int
    {
        [AmbientValue(true), Description("OK1")]
        Out1 = 0,
        [Description("OK2")] Out2 = 1
    }

    /// <summary>
    /// All four outputs carry AmbientValue(true), unlike every other output list here, where at
    /// most one does.
    /// </summary>
    public enum OutNamesОП4EXT : int
    {
        [AmbientValue(true), Description("L1")]
        Out1 = 0,
        [AmbientValue(true), Description("L2")]
        Out2 = 1,
        [AmbientValue(true), Description("L3")]
        Out3 = 2,
        [AmbientValue(true), Description("L4")]
        Out4 = 3
    }
}
