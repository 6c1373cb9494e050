using System;

namespace Fiber.Service
{
    /// <summary>
    /// Whether the .NET Framework carries update KB2468871, which every runtime newer than
    /// 4.0.30319.1 (the first release of 4.0) includes.
    /// </summary>
    public static class FrameworkCheck
    {
        public static bool IsFit()
        {
            return Environment.Version > new Version(4, 0, 30319, 1);
        }
    }
}
