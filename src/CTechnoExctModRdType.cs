/*
 * Subcommands for reading module and local-panel technical data, numbered 0 to 4.
 */
namespace Fiber
{
	public enum CTechnoExctModRdType: int 
	{
		com_tech_rd_techno_e_modul = 0,
		com_tech_rd_stat_e_modul,
		com_tech_rd_techno_l_pult,
		com_tech_rd_stat_l_pult ,
		com_tech_rd_techno_param_modul, 
	}
}
