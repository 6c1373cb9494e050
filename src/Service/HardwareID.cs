using System;
using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace Fiber.Service
{
    /// <summary>
    /// Id of this computer for the configuration server: a hash of the computer's product UUID.
    /// Throws where WMI is not available; the caller then takes a random id.
    /// </summary>
    public static class HardwareID
    {
        public static uint GetID()
        {
            string uuid = "";
            using (var searcher = new ManagementObjectSearcher("SELECT UUID FROM Win32_ComputerSystemProduct"))
                foreach (ManagementObject item in searcher.Get())
                    uuid += item["UUID"];
            using (var sha = SHA256.Create())
                return BitConverter.ToUInt32(sha.ComputeHash(Encoding.ASCII.GetBytes(uuid)), 0);
        }
    }
}
