/*
 * Log kinds 0 to 2: security, technical and system.
 */
namespace Fiber
{
	public enum CLogType: int 
	{
		log_secure = 0,
		log_techno ,
		log_system ,
	}
}
