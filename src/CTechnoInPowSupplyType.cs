/*
 * Accumulator test subcommands: start is 0 and read is 1.
 */
namespace Fiber
{
	public enum CTechnoInPowSupplyType: int 
	{
		com_tech_start_test_accumulator = 0,
		com_tech_rd_start_test_accumulator, 
	}
}
