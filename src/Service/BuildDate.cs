/*
 * Reads the linker time stamp from the PE file header of an assembly's file on disk and converts
 * it to local time.
 */
using System;
using System.IO;
using System.Reflection;

namespace Fiber.Service
{
    /// <summary>Date the assembly was linked, from the time stamp of its PE header.</summary>
    public static class BuildDate
    {
        public static DateTime GetLinkerTime(Assembly assembly)
        {
            var buffer = new byte[2048];
            using (var stream = new FileStream(assembly.Location, FileMode.Open, FileAccess.Read))
                stream.Read(buffer, 0, buffer.Length);
            // Offset 0x3C of the DOS header holds the file offset of the "PE\0\0" signature. That
            // offset plus 8 must fall inside the 2048 bytes read, or BitConverter throws.
            int peHeader = BitConverter.ToInt32(buffer, 0x3C);
            // TimeDateStamp follows the 4-byte signature, the 2-byte Machine and the 2-byte
            // NumberOfSections fields, so it sits at +8.
            int secondsSince1970 = BitConverter.ToInt32(buffer, peHeader + 8);
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(secondsSince1970).ToLocalTime();
        }
    }
}
