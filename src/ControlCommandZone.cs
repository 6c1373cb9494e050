/*
 * Zone control commands, valued 0 to 9 by position, each with a Description text. Activate,
 * deactivate, arm and disarm carry only the "---" placeholder.
 */
using System.ComponentModel;

namespace Fiber
{	
	public enum ControlCommandZone
	{
		[Description("---")]		zcActivateZone,
		[Description("---")]		zcDeactivateZone,
		[Description("Исключить зону")]		zcExcludeZone,
		[Description("---")]		zcArmZone,
		[Description("---")]		zcDisarmZone,
		[Description("Получить состояние зоны")]		zcGetZoneState,
		[Description("Сбросить тревогу зоны")]		zcCancelZoneAlert,
		[Description("Включить (исключенную)зону")]		zcIcludeZone,
		[Description("Получить состояние гр. зон")]		zcGetAllZoneState,
		[Description("Получить состояние шлейфов в зоне")]		zcGetLoopZoneState,
	}
}
