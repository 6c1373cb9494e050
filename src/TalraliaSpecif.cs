using System.ComponentModel;

namespace Fiber
{
    // информация о состоянии устройства
    enum TalraliaSpecif
    {
        // запрос принят
        [Description("Запрос принят")] l_rk_td_status_no_error = 0,

        // ошибка CRC
        [Description("Ошибка CRC")] l_rk_td_status_err_crc = 1,

        // невозможно выполнить (неподходящие условия)
        [Description("Невозможно выполнить")] l_rk_td_status_err_execut_cmd = 2,

        // ошибка параметрп
        [Description("Ошибка параметра")] l_rk_td_status_err_param = 3,

        // команда не поддерживается
        [Description("Команда не поддерживается")] l_rk_td_status_err_cmd_no_support = 4,

        // ошибка связывания
        [Description("Ошибка связывания")] l_rk_td_status_err_binding = 5,

        // занято 
        [Description("Канал занят")] l_rk_td_status_err_chann_busy = 6,

        // команда принята к выполнению
        [Description("Команда принята")] l_rk_td_status_err_cmd_accept = 7,

        // не установлен тип связи
        [Description("Параметры связи не установлены")] l_rk_td_status_err_comm_param = 8,

        // ошибка адреса
        [Description("Ошибка адреса")] l_rk_td_status_err_addr = 9,

        // прошел лимит
        [Description("Таймаут")] l_rk_td_status_time_limit = 10,

        // недостаточно памяти для регистрации по 40-битному кформаьту 
        [Description("Недостаточно памяти")] l_rk_td_status_out_of_memory = 11,

        // неподдерживаемый тип сенсора
        [Description("Неподдерживаемый тип")] l_rk_td_status_unsupported_type = 12,

        // бршс не отвечает
        [Description("БРШС не отвечает")] l_rk_td_status_err_connect = 0x10,

        // ОУ зарегистрировано
        [Description("ОУ зарегистрировано повторно")] l_rk_td_status_err_td_duplication = 17,
    };
}
