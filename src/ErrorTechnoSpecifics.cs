using System.ComponentModel;

namespace Fiber
{
    // результат технологического запроса + 3 состояния на выполнение
    enum ErrorTechnoSpecifics
    {
        // ОК
        [Description("ОК")] send_ok = 0x01,

        // ждем ответа
        [Description("Ждем ответа прибора")] techno_wait = 0xFF,

        // сим карта уже выбрана
        [Description("Выбранная СИМ карта уже активна")] sim_already_selected = 0xFE,
        #region Состояние связи

        // ошибка при передаче
        [Description("Ошибка при передаче")] send_error = 0xFD,

        // ошибка при открытии соединения
        [Description("Ошибка при открытии соединения")] open_conn_error = 0xFC,

        // интерфейс занят
        [Description("Интерфейс занят")] intf_buse = 0xFB,
        #endregion
    }
}
