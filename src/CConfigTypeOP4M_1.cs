/*
 * Configuration object type codes numbered by position from 0 (cnfg_t_null), so the last member,
 * cnfg_t_wifi_modul, is 20.
 */
namespace Fiber
{
	public enum CConfigTypeOP4M_1: int 
	{
		cnfg_t_null = 0,
		cnfg_t_unstruct ,
		cnfg_t_part ,
		cnfg_t_out ,
		cnfg_t_zone ,
		cnfg_t_loop_local ,
		cnfg_t_sens_wireless ,
		cnfg_t_exp_modul ,
		cnfg_t_pult ,
		cnfg_t_dev_modul ,
		cnfg_t_obj ,
		cnfg_t_ethernet ,
		cnfg_t_rs485 ,
		cnfg_t_mess_send ,
		cnfg_t_mess_filter,
		cnfg_t_gsm_prof ,
		cnfg_t_wirelesss_master ,
		cnfg_t_user_prof ,
		cnfg_t_control_serv ,
		cnfg_t_sntp_serv ,
		cnfg_t_wifi_modul 
	}
}
