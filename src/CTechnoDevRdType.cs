/*
 * Subcommands for reading technical data from the device: technical data is 0 and state is 1.
 */
namespace Fiber
{
	public enum CTechnoDevRdType: int 
	{
		com_tech_rd_techno_dev = 0,
		com_tech_rd_stat_dev , 
	}
}
