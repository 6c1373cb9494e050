/*
 * Holds one static callback slot that takes a DeviceType value and is null until assigned.
 */
using Fiber.Service;

namespace Fiber
{
    public static class SetDevEvent
    {
        public delegate void callbackEvent(DeviceType d);
        public static callbackEvent Handler;
    }
}
