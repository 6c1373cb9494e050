/*
 * Result codes for protocol commands, each with a Russian Description text. 0x00 is the waiting
 * state, 0x01 is success and 0xff means a command is still pending. Error codes count down from
 * 0xfe, and the c_err_specif_* members mark statuses specific to a subsystem. The values fit in
 * one byte, although the underlying type is int.
 */
using System.ComponentModel;

namespace Fiber
{
enum ControlProtoError : int
	{
		[Description("Команда выполнена успешно?")]
		c_wait = 0x00,
		[Description("Команда выполнена успешно")]
		c_no_error = 0x01,

		[Description("Ожидание выполнения")]
		c_wait_comm = 0xff,
		[Description("Неизвестная команда")]
		c_err_command = 0xfe,
		[Description("Неизвестен тип параметра")]
		c_err_type_param = 0xfd,
		[Description("Нет параметра с данным индексом")]
		c_err_nmb_param = 0xfc,
		[Description("Ошибка размера данных")]
		c_err_data_len = 0xfb,
		[Description("Ошибка выделения памяти")]
		c_err_mem_allocat = 0xfa,
		[Description("Ошибка сессии конфигурирования")]
		c_err_open_conf_sess = 0xf9,
		[Description("Аппаратная ошибка")]
		c_err_dev = 0xf8,
		[Description("Случился таймаут")]
		c_err_time_out = 0xf7,
		[Description("Спец статус Астра")]
		c_err_specif_astra = 0xf6,
		[Description("Спец статус Астра М")]
		c_err_specif_astra_m = 0xf5,
		[Description("Спец статус Риэлта")]
		c_err_specif_talralia = 0xf4,
		[Description("Спец статус конфигурирования")]
		c_err_specif_obj = 0xf3,
		[Description("Ошибка при выполнении")]
		c_err_executing = 0xf2,
		[Description("Спец статус при тестировании")]
		c_err_specif_test = 0xf1,
		[Description("Спец статус обновления")]
		c_err_specif_update =0xf0,
		[Description("Спец статус доступа")]
		c_err_specif_access = 0xef,
		[Description("Спец статус управления разделом")]
		c_err_specif_control_part = 0xee,
		[Description("Спец статус калибровки шлейфов")]
		c_err_specif_calibr_loop = 0xed,
		[Description("Спец статус модуля")]
		c_err_specif_exp_modul = 0xec,
		/// <summary>
		/// Value order differs from declaration order here: wifi is 0xea but techno, declared after
		/// it, is 0xeb. Code that matches these must go by value, not by position.
		/// </summary>
		[Description("Спец статус wifi")]
		c_err_specif_wifi = 0xea,
		[Description("Статус исполнения команды управления")]
		c_err_specif_techno = 0xeb,
		[Description("Программирование пользователей заблокировано")]
		c_err_user_prog_lock = 0xe9,
		[Description("Программирование пользователей не начато")]
		c_err_user_prog_not_started = 0xe8,
		[Description("Неверный новый пароль")]
		c_err_wrong_new_password = 0xe7,
		[Description("Недостаточный уровень пользователя")]
		c_err_wrong_level_user = 0xe6,
		[Description("Неверный пароль")]
		c_err_wrong_password = 0xe5,
		[Description("Неверный логин")]
		c_err_wrong_login = 0xe4,
		/// <summary>
		/// 0xe3 is the lowest error value, so bytes from 0x02 to 0xe2 have no named member.
		/// </summary>
		[Description("Неверный адрес или число секторов")]
		c_err_wrong_adr_or_count_sectors = 0xe3,
}
}
