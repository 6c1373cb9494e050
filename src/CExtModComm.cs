/*
 * Expansion-module command codes 0 to 7. exp_p_command_end is 7, one past every other member.
 */
namespace Fiber
{
	public enum CExtModComm: int 
	{
		exp_p_get_stat_exp_modul = 0,
		exp_p_get_tech_param_modul ,
		exp_p_get_identif_modul ,
		exp_p_registrat_modul ,
		exp_p_remove_modul ,
		exp_p_on_indicat_modul, 
		exp_p_off_indicat_modul ,
		exp_p_command_end
		}
}
