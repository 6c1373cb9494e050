/*
 * Codes for session access commands, starting at 0: open, then extend.
 */
namespace Fiber
{
	public enum CAccessComm: int 
	{
		com_session_open = 0,
		com_session_extend ,
	}
}
