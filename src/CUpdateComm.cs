/*
 * Update command codes 0 to 3, numbered in declaration order.
 */
namespace Fiber
{
	public enum CUpdateComm:int 
	{
		cmd_update_info_rd = 0,
		cmd_update_block_wr , 
		cmd_update_control ,
		cmd_update_target_local, 
	}
}
