using System.ComponentModel;

namespace Fiber
{
    /// <summary>
    /// Values run 0 to 3 implicitly, so member order is the code mapping and reordering changes
    /// what each code means.
    /// </summary>
    enum ErrorAccessSpecifics
    {
        /// <summary>
        /// Zero is success; every other member is a refusal of the access request.
        /// </summary>
        [Description("OK")] access_rc_ok,
        #region Доступ
        // нет доступа / неправильный код
        [Description("нет доступа / неправильный код")] access_lo_level,

        // сессия уже открыта
        [Description("сессия уже открыта")] access_already_open,

        //Чтобы подключиться к прибору удаленно, сперва отключите от него USB кабель!
        [Description("Чтобы подключиться к прибору удаленно, сперва отключите от него USB кабель!")] access_local_open,
        #endregion
    };
}
