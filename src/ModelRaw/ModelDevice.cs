/*
 * Declares only enums that give numeric codes to values exchanged with the device. They cover
 * event categories, sensor types, command opcodes for two radio subsystems and a Wi-Fi module,
 * Wi-Fi connection states, radio reporting periods, firmware update states, measured parameters
 * and flags, and internal event types. Most members carry a Description attribute with Russian
 * display text. Several enums fix explicit values and leave gaps that a raw number can fall into.
 * SensCategory, FirmwareLoadStatus and CTechnoParamType are byte-backed. Same-named members of
 * different command enums do not share values.
 */
using System.Security.Cryptography;
using Fiber.Service;

namespace Fiber.ModelRaw
{
    #region Enums

    #region Общие

    /// <summary>
    /// Категории событий
    /// </summary>
    public enum SensCategory : byte
    {
        /// <summary>
        /// The members take the implicit values 0 to 7 in declaration order. The enum is
        /// byte-backed, so a byte casts to it directly, but 8 to 255 match no member.
        /// </summary>
        ws_arm,
        ws_fire,
        ws_kts,
        ws_ipr,
        ws_pult,
        ws_techno,
        ws_out,
        /// <summary>
        /// ws_sys is 7, the last value. Inserting a member above it renumbers every member that
        /// follows.
        /// </summary>
        ws_sys,
    }

    /// <summary>
    /// Внутренние категории событий
    /// </summary>
    enum InternalEventsCategory
    {
        /// <summary>
        /// Снятия\Постановки
        /// </summary>
        [System.ComponentModel.Description("Снятия\\Постановки")]
        ArmDisarm = 1,

        /// <summary>
        /// Медицинские тревоги
        /// </summary>
        [System.ComponentModel.Description("Медицинские тревоги")]
        Medical = 2 ,

        /// <summary>
        /// Пожарные тревоги
        /// </summary>
        [System.ComponentModel.Description("Пожарные тревоги")]
        Fire = 3,
        /// <summary>
        /// Охранные тревоги
        /// </summary>
        [System.ComponentModel.Description("Охранные тревоги")]
        Panic = 4,
        /// <summary>
        /// Системные сообщения
        /// </summary>
        [System.ComponentModel.Description("Системные сообщения")]
        System = 5,
        /// <summary>
        /// Неисправности прибора
        /// </summary>
        [System.ComponentModel.Description("Неисправности прибора")]
        DevTroubles = 6,
        /// <summary>
        /// Неисправности периферии
        /// </summary>
        [System.ComponentModel.Description("Неисправности периферии")]
        PerifTroubles = 7,
        /// <summary>
        /// Неисправности датчиков
        /// </summary>
        [System.ComponentModel.Description("Неисправности датчиков")]
        SensorsTroubles = 8,
        /// <summary>
        /// Тесты
        /// </summary>
        [System.ComponentModel.Description("Тесты")]
        Shedule = 9,

        /// <summary>
        /// Сообщения коммуникатора
        /// </summary>
        [System.ComponentModel.Description("Сообщения коммуникатора")]
        Communicator = 10,
       
        /// <summary>
        /// Проблемы источника питания
        /// </summary>
        [System.ComponentModel.Description("Проблемы источника питания")]
        Power = 11
    }

    /// <summary>
    /// Типы датчиков Астра
    /// </summary>
    public enum SensTypeAstra
    {
        /// <summary>
        /// The values are explicit, and 3 and 5 are left unused. Casting 3 to SensTypeAstra yields
        /// an undefined value: Enum.IsDefined returns false and ToString gives "3".
        /// </summary>
        [System.ComponentModel.Description("Ретранслятор")]
        a_dev_type_RTR = 1,
        [System.ComponentModel.Description("Передающее уст-во")]
        a_dev_type_RPDU = 2,
        [System.ComponentModel.Description("Астра-5121")]
        a_dev_type_IKM = 4,
        [System.ComponentModel.Description("Охранное уст-во")]
        a_dev_type_RPDO = 6,
        [System.ComponentModel.Description("КТС с контролем")]
        a_dev_type_KTC = 7,
        [System.ComponentModel.Description("КТС без контроля")]
        a_dev_type_KTCU = 8,
        [System.ComponentModel.Description("Модуль реле")]
        a_dev_type_MRO = 9,
        /// <summary>
        /// a_dev_type_AK is 10, and 9 through 15 run without a gap.
        /// </summary>
        [System.ComponentModel.Description("Астра-6131")]
        a_dev_type_AK = 10,
        [System.ComponentModel.Description("Изв. магнитоконтактный")]
        a_dev_type_CMK = 11,
        [System.ComponentModel.Description("Изв. инфракрасный")]
        a_dev_type_IK = 12,
        [System.ComponentModel.Description("Астра-421РК")]
        a_dev_type_IP = 13,
        [System.ComponentModel.Description("Астра-4511")]
        a_dev_type_IPR = 14,
        /// <summary>
        /// 15 is the highest sensor type, so any larger number is undefined here.
        /// </summary>
        [System.ComponentModel.Description("Пожарное уст-во")]
        a_dev_type_RPDP = 15
    }

    #endregion


    #region Астра-М

    /// <summary>
    /// Команды АСТРА-M
    /// </summary>
    public enum CommandAstraM
    {
        /// <summary>
        /// The opcodes run contiguously from 0x01 to 0x0D. There is no member for 0.
        /// </summary>
        get_stat_sensor = 0x01,//получить информацию о состоянии и конфигурации датчика
        get_descript = 0x02,//запросить описание прибора
        create_r_net = 0x03,//создать радиосеть 
        set_net_parameters = 0x04,//установить параметры подключения к серверу
        register_sensor = 0x05,//регистрация датчика 
        remove_sensor = 0x06,//снятие датчика
        remove_all_sensor = 0x07,//снятие всех датчиков
        get_net_param = 0x08,//чтение параметров сети
        save_net_config = 0x09,//сохранение конфигурации сети в энергонезависимой памяти
        get_net_config = 0x0A,//считать конфигурацию сети из энергонезависимой памяти
        set_net_config = 0x0B,//установить конфигурацию сети в оперативной памяти
        apply_net_config = 0x0C,//применить текущую конфигурацию сети из оперативной памяти
        cancel_registration = 0x0D,//отменить регистрацию датчика
        /// <summary>
        /// 0x0E is skipped, so the replace command jumps to 0x0F. That is the same number as
        /// command_replace_sensor in CommandLadogaRK (15).
        /// </summary>
        command_replace_sensor = 0x0F, //заменить датчик

    }

    #endregion


    #region Astra-RK

    /// <summary>
    /// Радиомодули
    /// </summary>
    public enum LadogaRadioModul
    {
        /// <summary>
        /// MRF is 0 and Axsem takes the implicit 1, so default(LadogaRadioModul) is MRF.
        /// </summary>
        [System.ComponentModel.Description("MRF")]
        MRF = 0x00,
        [System.ComponentModel.Description("Axsem")]
        Axsem
    }

    /// <summary>
    /// Команды Астра-RK
    /// </summary>
    public enum CommandLadogaRK
    {
        /// <summary>
        /// Numbering starts at 0 here but at 0x01 in CommandAstraM, so get_stat_sensor is 0 here
        /// and 1 there. A number cannot be cast from one command enum to the other and keep its
        /// meaning.
        /// </summary>
        get_stat_sensor = 0,//получить информацию о состоянии и конфигурации сенсора                                
        get_descript_brshs = 1,//запросить описание прибора 
        get_net_param_brshs = 2,//прочитать параметры организации сети беспроводного шлейфа сигнализации
        set_net_param_brshs = 3,//задать параметры организации сети беспроводного шлейфа сигнализации
        clr_memory_brshs = 4,//очистить список сенсоров
        registrat_sensor = 5,//регистрация сенсора по радиоканалу
        cancel_registrat_sensor = 6,//отмена регистрации сенсора по радиоканалу
        /// <summary>
        /// remove_sensor is 7 here but 0x06 in CommandAstraM.
        /// </summary>
        remove_sensor = 7,//снятие сенсора
        add_brshs = 8,//зарегистрировать модуль расширения            
        remove_brshs = 9,//снять модуль расширения
        transf_td_to_router = 10,//команда на Трансфер датчика в пределах радиоканального шлейфа control_l_rk_active_brshs
        take_td_from_router = 11,//снять сенсор в пределах шлейфа
        l_rk_td_indication_on_off = 12,//управлять индикацией сенсора
        l_rk_get_stat_brshs = 13,//чтение состояния канала связи БРШС
        l_rk_cancel_add_brshs = 14,//отменить регистрацию сенсора по радиоканалу
        /// <summary>
        /// The sixteen members take every value from 0 to 15 with no gap, ending at 15.
        /// </summary>
        command_replace_sensor = 15,//заменить датчик

    };

    #endregion


    #region Wi-Fi

    /// <summary>
    /// Команды Wi-Fi
    /// </summary>
    public enum CommandWifi
    {
        /// <summary>
        /// The leading zero does not make the literal octal in C#, so the values are decimal 0 and
        /// 1.
        /// </summary>
        wifi_p_get_stat_wifi_modul = 00,//запросить состояние WiFi-модуля
        wifi_p_rd_wifi_net_browse = 01,// Read WiFi networks browse
        /// <summary>
        /// This takes the implicit value 2, which equals the number of commands before it. It stays
        /// equal only while new commands are inserted before it with consecutive values.
        /// </summary>
        wifi_p_command_end,//комманда для обозначения последней команды
    }

    /// <summary>
    /// Состояния Wi-Fi модуля
    /// </summary>
    public enum CommandWifiStates
    {
        /// <summary>
        /// The states take the implicit values 0 to 6: 0 is the connecting state, 6 is connected,
        /// and 1 to 5 are failures. Inserting a member shifts every later number.
        /// </summary>
        [System.ComponentModel.Description("Подключение...")]
        wm_stat_being_connected = 0x00,
        [System.ComponentModel.Description("Вышло время на подключение")]
        wm_stat_connection_timeout,
        [System.ComponentModel.Description("Проверьте пароль!")]
        wm_stat_wrong_password,
        [System.ComponentModel.Description("Проверьте точку доступа!")]
        wm_stat_cannot_find_the_target_AP,
        [System.ComponentModel.Description("Ошибка подключения!")]
        wm_stat_connection_failed,
        [System.ComponentModel.Description("Ошибка модуля wifi!")]
        wm_stat_unknown_error_occurred,
        /// <summary>
        /// wm_stat_connected is 6, the last value.
        /// </summary>
        [System.ComponentModel.Description("Подключено")]
        wm_stat_connected
    }

    #endregion


    #region Периоды

    /// <summary>
    /// Периоды РК
    /// </summary>
    public enum Period
    {
        /// <summary>
        /// Numbering starts at 1, and the later periods follow implicitly: 15 sec is 2, 30 sec is
        /// 3, 1 min is 4, 5 min is 5, 10 min is 6 and 20 min is 7. 0 has no member, so
        /// default(Period) is undefined.
        /// </summary>
        [System.ComponentModel.Description("10 сек")]
        comm_period_10_sec = 0x01,	//  10 secund
        [System.ComponentModel.Description("15 сек")]
        comm_period_15_sec,         //  15
        [System.ComponentModel.Description("30 сек")]
        comm_period_30_sec,         //  30
        [System.ComponentModel.Description("1 мин")]
        comm_period_1_min,          //  1 minute
        [System.ComponentModel.Description("5 мин")]
        comm_period_5_min,          //  5 minute
        [System.ComponentModel.Description("10 мин")]
        comm_period_10_min,         //  10 minute
        /// <summary>
        /// 20 min is 7, the highest period.
        /// </summary>
        [System.ComponentModel.Description("20 мин")]
        comm_period_20_min          //  20 minute

    };

    #endregion

    #region Состояния 

    // состояние процесса обновления системы
    public enum FirmwareLoadStatus : byte
    {
        /// <summary>
        /// The enum is byte-backed. In-progress is 0, so default(FirmwareLoadStatus) and a zero
        /// byte both read as in progress.
        /// </summary>
        [System.ComponentModel.Description("операция выполняется")]
        UPDSVC_RC__IN_PROGRESS = 0x00,

        /// <summary>
        /// Success is 1, which sits between in-progress (0) and download complete (2).
        /// </summary>
        [System.ComponentModel.Description("готово")]
        UPDSVC_RC__SUCCESS = 0x01,

        /// <summary>
        /// Values 0 to 2 are the non-error states. The errors count down from 0xFF to 0xEE, and
        /// aborted stands apart at 0x88.
        /// </summary>
        [System.ComponentModel.Description("загрузка завершена")]
        UPDSVC_RC__DOWNLOAD_COMPLETE = 0x02,

        // ошибка
        [System.ComponentModel.Description("ошибка")]
        UPDSVC_RC__COMMON_ERR = 0xFF,

        // неправильный параметр
        [System.ComponentModel.Description("неправильный параметр")]
        UPDSVC_RC__WRONG_PARAM = 0xFE,

        // ошибка неправильного состояния
        [System.ComponentModel.Description("ошибочное состояние")]
        UPDSVC_RC__BAD_STATE = 0xFD,

        // сервис не инициализирован
        [System.ComponentModel.Description("сервис не инициализирован")]
        UPDSVC_RC__SERVICE_NOT_INITIALIZED = 0xFC,

        // некорректный файл прошивки
        [System.ComponentModel.Description("некорректный файл ПО")]
        UPDSVC_RC__INCORRECT_FIRMWARE_FILE = 0xFB,

        // превышено ожидание
        [System.ComponentModel.Description("первышено время ожидания")]
        UPDSVC_RC__ALLOC_PACK_TIMEOUT = 0xFA,

        // время ожидания ACK от устройства при отправке пакета, 
        [System.ComponentModel.Description("превышено время ожидания при отправке")]
        UPDSVC_RC__SEND_PACK_TIMEOUT = 0xF9,

        // ошибка открытия файла прошивки
        [System.ComponentModel.Description("ошибка открытия файла ПО")]
        UPDSVC_RC__ERR_OPEN_FW_FILE = 0xF8,

        // ошибка записи файла прошивки
        [System.ComponentModel.Description("ошибка записи файла ПО")]
        UPDSVC_RC__ERR_WRITE_FW_FILE = 0xF7,

        // ошибка открытия соединения 
        [System.ComponentModel.Description("ошибка открытия соединения")]
        UPDSVC_RC__ERR_OPEN_CON = 0xF6,

        // ошибка отправки данных
        [System.ComponentModel.Description("ошибка отправки данных")]
        UPDSVC_RC__ERR_SEND_DATA_CON = 0xF5,

        // ошибка принятия данных 
        [System.ComponentModel.Description("ошибка принятия данных")]
        UPDSVC_RC__ERR_RECV_DATA_CON = 0xF4,

        // ошибка закрытия соединения 
        [System.ComponentModel.Description("ошибка закрытия соединения")]
        UPDSVC_RC__ERR_CLOSE_CON = 0xF3,

        // ошибка сокета 
        [System.ComponentModel.Description("ошибка сокета")]
        UPDSVC_RC__ERR_ALLOC_SOCKET = 0xF2,

        // таймаут 
        [System.ComponentModel.Description("превышено время ожидания")]
        UPDSVC_RC__STATE_TIMEOUT = 0xF1,

        // ошибка HTTP 
        [System.ComponentModel.Description("ошибка HTTP запроса")]
        UPDSVC_RC__ERR_CREATE_HTTP_REQUEST = 0xF0,

        // ошибка TFTP
        [System.ComponentModel.Description("ошибка TFTP запроса")]
        UPDSVC_RC__ERR_CREATE_TFTP_REQUEST = 0xEF,

        // ошибка TFTP
        [System.ComponentModel.Description("ошибка TFTP ответа")]
        UPDSVC_RC__ERR_CREATE_TFTP_RESPONSE_FAIL = 0xEE,

        // отменено
        [System.ComponentModel.Description("отменено")]
        UPDSVC_RC__ABORTED = 0x88,

    }
    #endregion

    #region Технологические параметры

    /// <summary>
    /// Технологические параметры прибора
    /// </summary>
    public enum CTechnoParamType : byte
    {
        /// <summary>
        /// The enum is byte-backed. Measured quantities take the contiguous values 0 to 14, and
        /// flags take 0x80 to 0x8F, so bit 7 (value &amp; 0x80) tells a flag from a measurement.
        /// </summary>
        [System.ComponentModel.Description("Напряжение 'Внешнее питание 12В', В")]
        cth_external_supply_12V = 0,
        [System.ComponentModel.Description("Напряжение 'Питание внешних потребителей 12В', В")]
        cth_output_supply_12V = 1,
        [System.ComponentModel.Description("Напряжение 'АКБ', В")]
        cth_akkum_voltige = 2,
        [System.ComponentModel.Description("Напряжение 'Батарея часов', В")]
        cth_clock_voltige = 3,
        [System.ComponentModel.Description("Напряжение '220В', В")]
        cth_supply_220V = 4,
        [System.ComponentModel.Description("Ток нагрузки, А")]
        cth_load_current = 5,
        [System.ComponentModel.Description("Ток 'Заряд АКБ', мА")]
        cth_current_acumm_charge = 6,
        [System.ComponentModel.Description("Напряжение 'Питание ПС-24', В")]
        cth_intf_supply_5v = 7,
        [System.ComponentModel.Description("Напряжение 'Внутр. источник 5В', В")]
        cth_internal_supply_5V = 8,
        [System.ComponentModel.Description("Напряжение 'Внутр. источник 12В', В")]
        cth_internal_supply_12V = 9,
        [System.ComponentModel.Description("Напряжение 'Питание измерит. входов 24В', В")]
        cth_loops_supply_24V = 10,
        [System.ComponentModel.Description("Напряжение 'Питание пожарных датчиков', В")]
        cth_fire_sensor_supply_12V = 11,
        [System.ComponentModel.Description("Напряжение 'Питание GSM модуля', В")]
        cth_gsm_modul_supply_4_2V = 12,
        [System.ComponentModel.Description("Напряжение 'Опора АЦП 3.3В', В")]
        cth_internal_supply_3_3V = 13,
        /// <summary>
        /// The battery temperature is 14, the last measured quantity before the flags.
        /// </summary>
        [System.ComponentModel.Description("Температура аккумулятора, °")]
        cth_temperature_akkum = 14,
        /// <summary>
        /// The flags start at 0x80, and the sixteen flags run contiguously to 0x8F.
        /// </summary>
        [System.ComponentModel.Description("Флаг 'Тампер'")]
        cth_tamper_fault = 0x80,
        [System.ComponentModel.Description("Флаг 'Разряжен/отсутствует АКБ'")]
        cth_acumm_low_volt = 0x81,
        [System.ComponentModel.Description("Флаг 'Отсутствует 220В'")]
        cth_AC_loss = 0x82,
        [System.ComponentModel.Description("Флаг 'Power Down'")]
        cth_acumm_power_down = 0x83,
        [System.ComponentModel.Description("Флаг 'Аппаратная ошибка'")]
        cth_hard_error = 0x84,
        [System.ComponentModel.Description("Флаг 'Программная ошибка'")]
        cth_soft_error = 0x85,
        [System.ComponentModel.Description("Флаг 'Неисправность выхода модуля'")]
        cth_dev_out_error_fl = 0x86,
        /// <summary>
        /// The output fault flags run from 0x87 to 0x8E, so output n is 0x86 + n. For example,
        /// output 5 gives 0x86 + 5 = 0x8B.
        /// </summary>
        [System.ComponentModel.Description("Флаг 'Неисправность выхода 1'")]
        cth_dev_out_error_1 = 0x87,
        [System.ComponentModel.Description("Флаг 'Неисправность выхода 2'")]
        cth_dev_out_error_2 = 0x88,
        [System.ComponentModel.Description("Флаг 'Неисправность выхода 3'")]
        cth_dev_out_error_3 = 0x89,
        [System.ComponentModel.Description("Флаг 'Неисправность выхода 4'")]
        cth_dev_out_error_4 = 0x8A,
        [System.ComponentModel.Description("Флаг 'Неисправность выхода 5'")]
        cth_dev_out_error_5 = 0x8B,
        [System.ComponentModel.Description("Флаг 'Неисправность выхода 6'")]
        cth_dev_out_error_6 = 0x8C,
        [System.ComponentModel.Description("Флаг 'Неисправность выхода 7'")]
        cth_dev_out_error_7 = 0x8D,
        [System.ComponentModel.Description("Флаг 'Неисправность выхода 8'")]
        cth_dev_out_error_8 = 0x8E,
        /// <summary>
        /// 0x8F is the last flag, so 0x90 to 0xFE match no member.
        /// </summary>
        [System.ComponentModel.Description("Флаг 'Нет связи с модулем'")]
        cth_exchange_error_fl = 0x8F,
        /// <summary>
        /// 0xFF lies outside both the measurement range and the flag range, and is the largest
        /// value the byte can hold.
        /// </summary>
        [System.ComponentModel.Description("Нет")]
        cth_none = 0xFF,
    }

    #endregion


    #region Secundant events

    /// <summary>
    /// Типы внутренних событий
    /// </summary>
    enum InternalSecEvents
    {
        /// <summary>
        /// The values are explicit and have gaps, for example 3, 8 and 9. Each description opens
        /// with a two-digit number that matches a value of InternalEventsCategory: here 03 matches
        /// Fire = 3.
        /// </summary>
        [System.ComponentModel.Description("03 Пожарная тревога")]
        Fire = 0,
        [System.ComponentModel.Description("03 Нажата кнопка пожар")]
        Pull_station = 1,
        [System.ComponentModel.Description("04 Нажата тревожная кнопка")]
        Panic = 2,
        /// <summary>
        /// Values 4 to 7 are zone alarms. They all carry the prefix 04, which matches Panic = 4 in
        /// InternalEventsCategory.
        /// </summary>
        [System.ComponentModel.Description("04 Тревога в зоне: периметр")]
        Perimeter = 4,
        [System.ComponentModel.Description("04 Тревога в зоне: внутренняя")]
        Interior = 5,
        [System.ComponentModel.Description("04 Тревога в зоне: 24х часовая")]
        Hour_24 = 6,
        [System.ComponentModel.Description("04 Тревога в зоне: вход выход")]
        Entry_exit = 7,
        [System.ComponentModel.Description("04 Тревога в зоне: тампер")]
        Tamper = 10,
        [System.ComponentModel.Description("04 Вероятная тревога")]
        Near_alarm = 11,
        /// <summary>
        /// The prefix 11 matches Power = 11 in InternalEventsCategory.
        /// </summary>
        [System.ComponentModel.Description("11 Отсутствие сетевого питания")]
        Ac_loss = 12,
        [System.ComponentModel.Description("11 Низкое напряжение аккумулятора")]
        Low_system_battery = 13,
        /// <summary>
        /// The prefix 05 matches System = 5 in InternalEventsCategory.
        /// </summary>
        [System.ComponentModel.Description("05 Сброс системы")]
        System_reset = 14,
        [System.ComponentModel.Description("05 Удаленное изменение программы/настройки")]
        Panel_programm_remote = 16,
        [System.ComponentModel.Description("11 Неудача теста аккумулятора")]
        Battery_test_failure = 18,
        [System.ComponentModel.Description("11 Аккумулятор отсутствует или неисправен")]
        Battery_missing_dead = 19,
        [System.ComponentModel.Description("07 Неисправность сирены/реле/выхода")]
        Sounder_relay = 21,
        [System.ComponentModel.Description("10 Обнаружена радиопомеха")]
        Rf_receiver_jam_detect = 22,
        [System.ComponentModel.Description("08 Шлейф неисправен")]
        Protection_loop = 23,
        [System.ComponentModel.Description("08 Неисправность пожарного шлейфа")]
        Fire_trouble_zone = 26,
        /// <summary>
        /// The prefix 01 matches ArmDisarm = 1, which groups this value with the other arm and
        /// disarm events.
        /// </summary>
        [System.ComponentModel.Description("01 Снятие/взятие пользователем")]
        O_c_by_user = 27,
        [System.ComponentModel.Description("01 Автоматическое снятие/взятие")]
        Uutomatic_o_c = 28,
        [System.ComponentModel.Description("04 Отмена тревоги пользователем")]
        Cancel = 29,
        [System.ComponentModel.Description("01 Снятие/взятие из центра охраны")]
        Remote_arm_disarm = 30,
        [System.ComponentModel.Description("01 Снятие/взятие переключателем")]
        Keyswitch_o_c = 31,
        [System.ComponentModel.Description("01 Сбой при снятие/взятие")]
        Exception_o_c = 32,
        [System.ComponentModel.Description("01 Ввод некоретного кода")]
        Wrong_code_entry = 33,
        [System.ComponentModel.Description("01 Сервисная служба сняла/взяла(отметка на объкте)")]
        Service_on_off_premises = 34,
        [System.ComponentModel.Description("09 Переодическое тестовое сообщение")]
        Periodic_test_report = 35,
        [System.ComponentModel.Description("05 Вход в режим программирования")]
        Program_mode_entry = 36,
        /// <summary>
        /// Value 37 has the same description text as value 36, so only the numeric value tells the
        /// two apart.
        /// </summary>
        [System.ComponentModel.Description("05 Вход в режим программирования")]
        Program_mode_entry_remote = 37,
        [System.ComponentModel.Description("02 Кнопка медицинского вызова/флаг пользователя")]
        Personal_emergency = 40,
        [System.ComponentModel.Description("10 Нет связи со станцией мониторинга")]
        Communication_trouble = 41,
        [System.ComponentModel.Description("09 Переодическое тестовое СМС")]
        Sms_periodic_test_report = 44,
        [System.ComponentModel.Description("01 Обход 24-часовой зоны")]
        Hour_24_zone_bypass = 45,
        [System.ComponentModel.Description("04 Взятие/Снятие под принуждением")]
        Duress = 46,
        [System.ComponentModel.Description("03 Тревога дымовой детектор")]
        Smoke = 47,
        [System.ComponentModel.Description("03 Тревога тепловой детектор")]
        Heat = 48,
        [System.ComponentModel.Description("03 Тревога детектор пламени")]
        Flame = 49,
        [System.ComponentModel.Description("03 Вероятная пожарная тревога")]
        Near_fire_alarm = 50,
        /// <summary>
        /// The prefix 06 matches DevTroubles = 6 in InternalEventsCategory. This applies to values
        /// 54 to 59 and to 63.
        /// </summary>
        [System.ComponentModel.Description("06 Неисправность модуля")]
        Expansion_module_failure = 54,
        [System.ComponentModel.Description("06 Нет питания пост. тока модуля")]
        Exp_Module_DC_Loss = 55,
        [System.ComponentModel.Description("06 Батарея модуля разряжена")]
        Exp_Module_Low_Batt = 56,
        [System.ComponentModel.Description("06 Вскрытие внешнего модуля")]
        Exp_Module_Tamper = 58,
        [System.ComponentModel.Description("06 Нет сетевого питания модуля")]
        Exp_Module_AC_Loss = 59,
        /// <summary>
        /// The prefix 08 matches SensorsTroubles = 8 in InternalEventsCategory.
        /// </summary>
        [System.ComponentModel.Description("08 Неисправность датчика")]
        Sensor_trouble = 61,
        [System.ComponentModel.Description("08 Потеря контроля радиодатчика")]
        Loss_of_supervision_RF = 62,
        [System.ComponentModel.Description("06 Потеря контроля модуля")]
        Loss_of_supervision_RPM = 63,
        [System.ComponentModel.Description("08 Тампер датчика")]
        Sensor_tamper = 64,
        [System.ComponentModel.Description("08 Разряжена батарея радиодатчика")]
        RF_low_battery = 65,
        [System.ComponentModel.Description("08 Детектор охраны высокая чувствительность")]
        Intrusion_detector_Hi_sensitivity = 68,
        [System.ComponentModel.Description("08 Детектор охраны, низкая чувствительность")]
        Intrusion_detector_Lo_sensitivity = 69,
        /// <summary>
        /// The prefix 09 matches Shedule = 9 in InternalEventsCategory. It is shared with the
        /// periodic and fire test reports.
        /// </summary>
        [System.ComponentModel.Description("09 Ручной тест")]
        Manual_trigger_test_report = 72,
        [System.ComponentModel.Description("02 Медицинская тревога")]
        Medical = 74,
        [System.ComponentModel.Description("05 Системная Неисправность")]
        System_Trouble = 75,
        [System.ComponentModel.Description("01 Обход зоны при взятии")]
        Zone_sensor_bypass = 76,
        [System.ComponentModel.Description("01 Обход пожарной зоны")]
        Fire_bypass = 77,
        [System.ComponentModel.Description("01 Обход зоны охраны")]
        Burg_bypass = 78,
        [System.ComponentModel.Description("01 Введен корректный код")]
        Legal_code_entry = 79,
        [System.ComponentModel.Description("01 Неудача автоматической постановки")]
        Auto_arm_failed = 80,
        [System.ComponentModel.Description("05 Синхронизация внутренних часов")]
        Time_Date_reset = 81,
        [System.ComponentModel.Description("05 Журнал событий очищен")]
        Event_log_reset = 82,
        [System.ComponentModel.Description("09 Пожарный тест")]
        Fire_test = 83,
        [System.ComponentModel.Description("01 Дебиторская задолженность")]
        Trade_receivables = 84,
        /// <summary>
        /// Value 85 has the same description text as value 65, so the display text alone cannot
        /// tell them apart.
        /// </summary>
        [System.ComponentModel.Description("08 Разряжена батарея радиодатчика")]
        RF_low_reserv_battery = 85,
        [System.ComponentModel.Description("06 Тревога при выходе/нарушение зоны при взятии")]
        Exit_error_alarm = 90,
        [System.ComponentModel.Description("01 Частичная постановка")]
        Partial_arm = 91,
        [System.ComponentModel.Description("12 Детектор газа")]
        Gas_detected = 93,
        [System.ComponentModel.Description("12 Протечка воды")]
        Water_Leakage = 94,
        [System.ComponentModel.Description("12 Высокая температура")]
        High_temp = 95,
        [System.ComponentModel.Description("12 Низкая температура")]
        Low_temp = 96,
        /// <summary>
        /// arm_disarm is 98, the highest value, and is separate from O_c_by_user (27) and
        /// Remote_arm_disarm (30).
        /// </summary>
        [System.ComponentModel.Description("01 Снятие/взятие")]
        arm_disarm = 98,
    }
    #endregion

    #endregion
}
