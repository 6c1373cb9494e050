using System.Collections.Generic;

namespace Fiber.Service
{
    /// <summary>
    /// Result of a configuration check: whether it passed, and the messages for the user.
    /// </summary>
    public class VerificatonArg
    {
        public bool result;
        public List<string> messages;
    }
}
