/*
 * Input control commands, valued 0 to 8 by position. Each has a Description display text, and
 * "---" stands in where there is none, as for the calibration and active/passive commands.
 */
using System.ComponentModel;

namespace Fiber
{
	public enum ControlCommandInput
	{
		[Description("---")]	icNormalCalibrateInput,
		[Description("---")]	icOpenCalibrateInput,
		[Description("---")]	icShortCalibrateInput,
		[Description("---")]	icSetActiveInput,
		[Description("---")]	icSetPassiveInput,
		[Description("Получить сотсяние входа")]	icGetInputState,
		[Description("Получить сотсяние гр. входов")]	icGetGrInputState,
		[Description("Получить сотсяние беспровод. датчика")]	icGetWirSensState,
		[Description("Получить сотсяние гр. беспровод. датчиков")]	icGetGrWirSensState,
	}
}
