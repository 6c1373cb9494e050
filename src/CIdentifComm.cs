/*
 * Identification read commands for the device, an expansion module and the local panel, numbered 0
 * to 2.
 */
namespace Fiber
{
	public enum CIdentifComm: int 
	{
		com_rd_ident_dev = 0,
		com_rd_ident_expension_mod ,
		com_rd_ident_local_pult ,
	}
}
