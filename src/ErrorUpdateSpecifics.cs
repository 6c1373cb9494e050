using System.ComponentModel;

namespace Fiber
{
    // результат обновления
    enum ErrorUpdateSpecifics
    {
        // ошибок нет
        [Description("OK")] ok,

        // неверные параметры
        [Description("неправильные параметры")] incorrect_params = 0xFF,

        // ошибка открытия файла
        [Description("ошибка открытия bsk файла")] no_open_bsk = 0xFE,

        // ошибка ввода-вывода
        [Description("ошибка ввода/вывода")] file_io_error = 0xFD,

        // неправильная длина файла
        [Description("неправильная длина файла")] incorrect_file_length = 0xFC,

        // неправильный заголовок файла
        [Description("неправильный заголовок файла")] incorrect_hdr = 0xFB,

        // неправильное число страниц
        [Description("неправильное число страниц")] incorrect_pages_num = 0xFA,

        // неправильный размер страницы
        [Description("неправильный размер страницы")] incorrect_page_size = 0xF9,

        // неправильная аппаратная версия
        [Description("неправильная аппаратная версия")] incorrect_hw_version = 0xF8,

        // неправильная контрольная сумма
        [Description("неправильная контрольная сумма")] incorrect_crc = 0xF7,

        // неправильная версия ПО
        [Description("неправильная программная версия")] incompatible_programm_version = 0xF6,

        // занято
        [Description("занято")] busy = 0xF5,
    };
}
