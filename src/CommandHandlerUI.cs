/*
 * Event arguments that carry a command parameter, plus a variant that lets handlers cancel the
 * command.
 */
using System;

namespace Fiber
{
    public class CommandEventArgs : EventArgs
    {        
        public object Parameter { get; set; }
    }

    public class CancelCommandEventArgs : CommandEventArgs
    {
        public bool Cancel { get; set; }
    }
}
