/*
 * Identification item selectors, where 0 selects all items and 1 to 7 select single items.
 */
namespace Fiber
{
	public enum CIdentifType: int 
	{
		iden_t_all = 0,
		iden_t_code_dev ,
		iden_t_symb_name ,
		iden_t_serial_nmb ,
		iden_t_hard_ver ,
		iden_t_soft_ver ,
		iden_t_exch_modul ,
		iden_t_local_pult 
	}
}
