using System.ComponentModel;

namespace Fiber
{
    /// <summary>
    /// Success is 0x00 and errors count down from 0xFF, so a new error belongs at the next free
    /// lower value rather than after the last member.
    /// </summary>
    enum ErrorControlPartSpecifics
    {
        #region Общие
        // 0x00 - ok
        [Description("OK")] C_NO_ERROR,

        // 0xFF - ошибка параметра
        [Description("Ошибка параметра")] C_ERROR_PARAM = 0xFF,

        // 0xFE - ошибка CRC 
        [Description("Ошибка CRC")] C_ERROR_CRC = 0xFE,

        #endregion

        #region Разделы

        // 0xFD - невозможно поставить раздел на охрану - есть открытые зоны
        [Description("Невозможно поставить раздел на охрану: есть открытые зоны")]
        C_PART_ERROR_OPEN_ZONE = 0xFD,

        // 0xFC - Попытка постановки при отсутствии прав доступа
        [Description("Попытка постановки при отсутствии прав доступа (не соответствующий уровень доступа, либо пользователю запрещен доступ в раздел)")]
        C_PART_ERROR_ACCESS_LEVEL = 0xFC,
        
        // 0xFB - нет раздела
        [Description("Попытка обращения к несуществующему элементу (разделу, зоне ...)")]
        C_PART_ERROR_ELEMENT_PRES = 0xFB,
        
        // 0xFA - нет открытой сессии
        [Description("Попытка чтения/записи конфигурации при не открытой сессии")] C_PART_ERROR_OPEN_SESSION = 0xFA,

        // 0xF9 - Ошибка при постановке общего раздела
        [Description("Ошибка при постановке общего раздела")]
        C_PART_ERROR_ARMED_LOBBY = 0xF9,

        #endregion

        // 0xF8 - Ошибка выполнения
        [Description("Ошибка выполнения")] C_ERROR_EXEC = 0xF8,

        // 0xF7 - Нужный режим блокировки уже включен
        [Description("Нужный режим блокировки уже включен")] C_ERROR_MODE_BLOCKING = 0xF7,

        #region Ошибки постановки родительского раздела, при не готовности детей

        #region Конфигурация контроллера

        // 0xF4 - Корпус прибора разгерметизирован (сработка тампера)
        [Description("Невозможно поставить раздел на охрану: открыт корпус прибора")]
        C_PART_ERROR_TAMPER_ALARM = 0xF4,

        // 0xF3 - Есть открытые охраняемые двери
        [Description("Невозможно поставить раздел на охрану: есть открытые двери")]
        C_PART_ERROR_OPRN_DOOR = 0xF3,

        #endregion

        #region Конфигурация Связи

        // 0xF2 - Невозможно поставить раздел на охрану - есть проблемы со связью с пультом
        [Description("Невозможно поставить раздел на охрану: нет связи с сервером")]
        C_PART_ERROR_COMMUNICAT_TRBL = 0xF2,

        #endregion

        #region Конфигурация Системных параметров

        // 0xF1 - Невозможно поставить раздел на охрану - нет заряда на аккумуляторах
        [Description("Невозможно поставить раздел на охрану: неисправен или отсутствует аккумулятор")]
        C_PART_ERROR_BATTERY_DEAD = 0xF1,

        // 0xF0 - Невозможно поставить раздел на охрану - нет AC 
        [Description("Невозможно поставить раздел на охрану: отсутствует внешнее питание прибора")]
        C_PART_ERROR_AC_LOSS = 0xF0,
        #endregion

        #endregion

        // 0xEF - Невозможно поставить раздел на охрану - раздел заблокирован
        [Description("Невозможно поставить раздел на охрану: раздел заблокирован")]
        C_PART_ERROR_LOCK_ARMED = 0xEF,

        // 0xEE - Попытка поставить уже охраняемый раздел
        [Description("Попытка поставить уже охраняемый раздел на охрану")]
        C_PART_ERROR_MODE_ARMED = 0xEE

    };
}
