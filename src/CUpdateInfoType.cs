/*
 * Update info read selectors with explicit values 0 to 2.
 */
namespace Fiber
{
	public enum CUpdateInfoType: int 
	{
		ud_i_dev_s_vers_rd = 0,
		ud_i_dev_h_vers_rd = 1,
		ud_i_boot_properties_rd = 2,
	}
}
