/*
 * Command group codes 0 to 12. all_groups (0x0F) masks the four low bits, which cover every group
 * value.
 */
namespace Fiber
{
	public enum ControlGroups : int 
	{
		none_gr = 0,
		identif_gr ,
		config_gr ,
		control_gr ,
		wireless_gr ,
		log_gr ,
		techno_gr ,
		test_gr ,
		update_gr ,
		access_gr ,
		error_gr ,
		exp_modul_gr ,
		wifi_modul_gr,
		all_groups = 0x0F // маска группы в group_typepack
	}
}
