/*
 * Lists the results of a loop calibration request as values 0 to 8, each with Russian display text
 * in its Description attribute.
 */
using System.ComponentModel;

namespace Fiber
{
    enum ErrorCalibrLoopSpecifics
    {
        // 0 - Успешно
        [Description("Успешно")] err_loop_clbr_none,

        // 1 - неактивно устройство на шине
        [Description("Модуль неактивен")] err_loop_clbr_undef_dev,

        // 2 - неактивный шлейф
        [Description("Шлейф неактивен")] err_loop_clbr_undef_loop,

        // 3 - не нужная команда
        [Description("Неправильный тип шлейфа для калибровки")] err_loop_clbr_wrong_type,

        // 4 - занято 
        [Description("Занято")] err_loop_clbr_busy,

        /// <summary>
        /// Values 5 to 8 follow implicitly: resistance too high is 5, resistance too low is 6, and
        /// the two threshold bounds are 7 and 8.
        /// </summary>
        [Description("Сопротивление шлейфа > 18кОм")] err_loop_clbr_resist_hi,

        [Description("Сопротивление шлейфа < 500Ом")] err_loop_clbr_resist_lo,

        [Description("Порог сработки > 10кОм")] err_loop_clbr_thresh_hi,

        [Description("Порог сработки < 500Ом")] err_loop_clbr_thresh_lo,
    }
}
