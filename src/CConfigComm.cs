/*
 * Configuration command codes, numbered 0 to 4 in declaration order.
 */
namespace Fiber
{
	public enum CConfigComm: int 
	{
		com_rd_object_conf = 0,
		com_config_dev_rd ,
		com_config_dev_wr ,
		com_config_obj ,
		com_config_control ,
	}
}
