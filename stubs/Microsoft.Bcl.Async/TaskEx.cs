// Stand-in for the Microsoft.Bcl.Async package (not served here): the program calls only
// TaskEx.Delay, which the framework's Task.Delay does.
using System.Threading;

namespace System.Threading.Tasks
{
    public static class TaskEx
    {
        public static Task Delay(int millisecondsDelay)
        {
            return Task.Delay(millisecondsDelay);
        }

        public static Task Delay(int millisecondsDelay, CancellationToken cancellationToken)
        {
            return Task.Delay(millisecondsDelay, cancellationToken);
        }
    }
}

namespace Microsoft.Runtime.CompilerServices
{
}
