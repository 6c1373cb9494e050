/*
 * Packet kinds 0 to 2: request, response and error response.
 */
namespace Fiber
{
    enum  CGroupTypePack : int
    {
          request_grt = 0,
          response_grt,
          resp_err_grt
    }
}
