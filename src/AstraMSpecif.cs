/*
 * Lists the status codes for an operation on a radio device. Each code has a Russian Description
 * text for display. The codes run from 0 (no active operation) through the new, executing and done
 * states to rejection, overflow, time-limit and error cases.
 */
using System.ComponentModel;

namespace Fiber
{
	enum AstraMSpecif
	{
		[Description("Нет активных операций")]						        a_m_op_status_empty = 0,
		[Description("Новая операция")]						            a_m_op_status_new =	1,
		[Description("Операция выполняется")]						        a_m_op_status_execute =	2,
		[Description("Операция выполнена")]							        a_m_op_status_done =3,
		[Description("Операция не выполнена")]						        a_m_op_status_not_done =	4,
		[Description("Операция потеряна")]							        a_m_op_status_lost =5,
		[Description("Радиоустройство уже зарегистрировано")]				a_m_op_status_already_exist=	6,
		[Description("Общее превышение числа радиоустройств")]				a_m_op_status_overflow=	7,
		[Description("Неподдерживаемая операция")]							a_m_op_status_wrong=	8,
		[Description("Устройство занято другой операцией")]					a_m_op_status_busy=	9,
		[Description("Превышение числа радиоустройств на маршрутизаторе")]	a_m_op_status_router_overflow=10,
		/// <summary>
		/// No member has the value 11. Likewise, partially_done is 23 and no member is 22. A raw 11
		/// or 22 therefore casts to an unnamed value, which has no Description text.
		/// </summary>
		[Description("Превышение числа радиоустройств данного типа")]		a_m_op_status_type_overflow= 12,
		[Description("Превышение числа устройств на интерфейсе")]			a_m_op_status_interface_overflow=	13,
		[Description("Операция добавлена в буфер")]							a_m_op_status_appended=	14,
		[Description("Операция не добавлена в буфер")]						a_m_op_status_not_appended= 15,
		[Description("Операция готова к выполнению")]						a_m_op_status_ready=	16,
		[Description("Ошибка операции")]									a_m_op_status_error=	17,
		[Description("Операция отменена")]									a_m_op_status_canceled=	18,
		[Description("Истек лимит времени на выполнение")]					a_m_op_status_time_limit=	19,
		[Description("Недостаточно памяти для выполнения")]					a_m_op_status_out_of_memory=	20,
		[Description("Неподдерживаемый тип радиоустройства")]				a_m_op_status_unsupported_type=	21,
		[Description("Операция частично завершена")]						a_m_op_status_partially_done=	23,
	}
}
