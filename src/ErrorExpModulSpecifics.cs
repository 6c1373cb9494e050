using System.ComponentModel;

namespace Fiber
{
    // результат запроса по размножению состояния устройств
    enum ErrorExpModulSpecifics
    {
        // все оки
        [Description("Все ОК")] em_error_none,

        // запрос принят
        [Description("Запрос принят")] em_run_comm,

        // ждем выполнение
        [Description("Ждем выполнения команды...")] em_wait_comm,

        // команда успешно выполнена
        [Description("Команда успешно выполнена")] em_complete,

        // запрашиваемый модуль не подключен
        [Description("Запрашиваемый модуль не подключен")] em_error_modul_connect,

        // запрашиваемый модуль неактивен
        [Description("Запрашиваемый модуль не активен")] em_error_modul_active,

        // нет свободного места
        [Description("Невозможно выполнить команду, нет свободных ресурсов")] em_error_index,

        // неизвестный тип устройства
        [Description("Неизвестный тип модуля")] em_error_type,

        // модуль уже зарегистрирован
        [Description("Модуль с таким серийным номером уже зарегистрирован")] em_error_duplicat,

        // ошибка модуля
        [Description("Ошибка модуля")] em_error_modul,
    };
}
