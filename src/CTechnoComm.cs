/*
 * Technical command codes 0 to 3, numbered by position from 0.
 */
namespace Fiber
{
	public enum CTechnoComm: int 
	{
		com_rd_techno_dev = 0,
		com_rd_techno_exct_mod ,
		com_communicator_control , 
		com_internal_pow_supply ,
	}
}
