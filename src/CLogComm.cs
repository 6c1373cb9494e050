/*
 * Log command codes 0 to 5, covering open, close, next, offset read, remove and time zone.
 */
namespace Fiber
{
	public enum CLogComm: int 
	{
		com_rd_log_open = 0,
		com_rd_log_closed ,
		com_rd_next_log ,
		com_rd_offset_log ,
		com_remove_log , 
		com_get_time_zone ,
	}
}
