/*
 * Configuration control steps, where 0 means none and 1 and 2 mark the start and completion of a
 * full load.
 */
namespace Fiber
{
	public enum CConfigControlTypeOP4M_1_t: int 
	{
		cnfg_control_none = 0,
		start_load_all_config ,
		complete_load_all_config , 
	}
}
