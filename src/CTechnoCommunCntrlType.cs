/*
 * Communicator control subcommands 0 to 3, numbered by position.
 */
namespace Fiber
{
	public enum CTechnoCommunCntrlType: int 
	{
		com_tech_rd_all_connect_stat = 0,
		com_tech_send_test_inf_connect ,
		com_tech_sim_switch ,
		com_tech_sim_set , 
	}
}
