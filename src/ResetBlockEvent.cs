/*
 * Holds one static callback slot that takes a Blocks value and is null until assigned.
 */
using Fiber.Service;

namespace Fiber
{
    public static class ResetBlockEvent
    {
        public delegate void callbackEvent(Blocks s);
        public static callbackEvent Handler;
    }
}
