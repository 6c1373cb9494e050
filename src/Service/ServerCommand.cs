/*
 * Names three server commands by fixed, non-sequential 32-bit integer codes.
 */
using System;

namespace Fiber.Service
{
    public enum ServerCommand : Int32
    {
        Handshake = 35741,
        ConnectTheDevice = 3246,
        TunnelCreated = 9404
    }
}
