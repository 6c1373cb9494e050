/*
 * Output control commands, valued 0 to 7 by position. Those whose Description is "---", such as
 * activate and deactivate, carry no display text.
 */
using System.ComponentModel;

namespace Fiber
{
	public enum ControlCommandOutput 
	{
		[Description("---")]		ocActivateOutput,
		[Description("---")]		ocDeactivateOutput,
		[Description("Включить выход")]		ocOnOutput,
		[Description("Выключить выход")]		ocOffOutput,
		[Description("Получить состояние выходов")]		ocGetOutputState,
		[Description("---")]		ocPutFunctionOutput,
		[Description("Включить тест выхода")]		ocOnTestOutput,
		[Description("Выключить тест выхода")]		ocOffTestOutput,
	}
}
