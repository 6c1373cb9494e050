/*
 * Update control codes with explicit values. No member has the value 1, so stop follows start as
 * 2.
 */
namespace Fiber
{		
	public enum CUpdateControlType: int 
	{
		ud_c_start_boot_load = 0,
		ud_c_stop_boot_load = 2 ,
		ud_c_get_stat_boot_load = 3 ,
		up_c_get_config_boot_load = 4,
		ud_c_boot_crc_check = 5,
		ud_c_start_update_dev  = 6,
		ud_c_init_dev = 7, 
	}
}
