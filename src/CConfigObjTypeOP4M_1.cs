/*
 * Configuration object kinds, where 0 means none and 1 to 3 follow in declaration order.
 */
namespace Fiber
{
	public enum CConfigObjTypeOP4M_1: int 
	{
		cnfg_obj_none = 0,
		cnfg_obj_rd_ekey,
		cnfg_obj_calibr_st ,
		cnfg_obj_wir_sys_init 
	}
}
