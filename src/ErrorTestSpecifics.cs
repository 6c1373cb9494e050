/*
 * Codes test results as values: 0 means normal, and failures count down from 0xFF, with Russian
 * display text where an attribute is given.
 */
using System.ComponentModel;

namespace Fiber
{
    #region Тесты

    enum ErrorTestSpecifics
    {
        #region Результаты тестирования

        // 0 - норма
        [Description("Аккумулятор в норме")] C_TEST_NO_ERROR,

        // 255 - ошибка аккумулятор
        [Description("Аккумулятор разряжен")] C_TEST_ERROR = 0xFF,

        // 254 - ошибка 220в
        [Description("Отсутствует 220в")] C_TEST_ERROR_AC_LOSS = 0xFE,

        // 253 занято, подход к устройству идет с разных сессий
        [Description("Прибор занят. проводится тест")] C_TEST_ERROR_BUSY = 0xFD,

        /// <summary>
        /// The codes from 0xFC down to 0xF6 step down by one each, so 0xF6 sits nine steps below
        /// 0xFF.
        /// </summary>
        C_TEST_INTF_NO_ACTIVE = 0xFC,

        C_TEST_ERROR_O_WIRE = 0xFB,

        C_TEST_ERROR_MEM_ALLOCAT = 0xFA,

        C_TEST_ERROR_NO_LINK = 0xF9,

        C_TEST_ERROR_CONN_NO_CLOSE = 0xF8,

        C_TEST_ERROR_CONN_NO_OPEN = 0xF7,

        C_TEST_ERROR_SIM_APN = 0xF6,
        #endregion
    }

    #endregion
}
