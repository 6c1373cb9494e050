/*
 * Numbers the property kinds from 0 to 10 and gives each a Description display label. The
 * interface, power supply, router and device kinds carry the placeholder label "---".
 */
#region

using System.ComponentModel;

#endregion

namespace Fiber
{
    /// <summary>Тип свойства </summary>
    public enum ControlTypes
    {
        /// <summary>Входы</summary>
        [Description("Входы")] etInput,

        /// <summary>Выходы</summary>
        [Description("Выходы")] etOutput,

        /// <summary>
        /// The explicit 2 equals its implicit value, so etRouter lands on 7 and etZone = 8 leaves
        /// no gap.
        /// </summary>
        [Description("---")] etRadioInterface = 2,
        [Description("---")] et485Interface,
        [Description("---")] etGSMInterface,
        [Description("---")] etPhoneInterface,
        [Description("---")] etPowerSupply,
        [Description("---")] etRouter,

        /// <summary>Зона</summary>
        [Description("Зоны")] etZone = 8,

        /// <summary>Раздел</summary>
        [Description("Разделы")] etPartition,
        [Description("---")] etDevice,
    }
}
