/*
 * Partition and object control commands, each with a Russian display text, covering arming and
 * disarming, alarm resets, locking and state queries. Values follow declaration order from 0, and
 * only pcSendPackPartState has the "---" placeholder.
 */
using System.ComponentModel;

namespace Fiber
{	
	public enum ControlCommandPart
	{
		[Description("Поставить на охрану")]		pcArmPartition,
		[Description("Снять с охраны ")]		pcDisarmPartition,
		[Description("Сбросить охранные тревоги")]		pcClearPartitionAlarms,
		[Description("Сбросить пожарные тревоги")]		pcClearPartitionFireAlarms,
		[Description("Сбросить все тревоги")]		pcClearAllPartitionAlarms,
		[Description("---")]		pcSendPackPartState,
		[Description("Получить состояние раздела")]		pcGetPartitionState,
		[Description("Получить список открытых зон раздела")]		pcGetPartOpenZones,
		[Description("Заблокировать доступ к разделу")]		pcLockPartition,
		[Description("Разблокировать доступ к разделу")]		pcUnlockPartition,
		[Description("Заблокировать объект")]		pcLockObject,
		[Description("Разблокировать объект")]		pcUnlockObject,
		[Description("Получить состояние блокировки раздела")]		pcGetStatLockPartition,
		[Description("Получить состояние блокировки объекта")]		pcGetStatLockObject,
		/// <summary>
		/// This member has value 14 because it is declared last. So it follows the lock-state
		/// queries rather than sitting beside the other alarm-reset commands, and code that sends
		/// these values by number must keep that order.
		/// </summary>
		[Description("Сбросить неохранные тревоги")]		pcClearTechAlarms,
	}
}
