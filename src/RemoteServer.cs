/*
 * Builds a request packet for the configuration server that carries a client id, the device serial
 * number and the command code, sealed with a CRC16 over every byte after the CRC field.
 */
using Fiber.Service;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Fiber
{
    public static class RemoteServer
    {
        public static PackToConfigServer CreatePack(UInt32 serialDevice, ServerCommand command)
        {
            PackToConfigServer packPC = new PackToConfigServer();
            try
            {
                packPC.ClientID = HardwareID.GetID();
            }
            catch (Exception e)
            {
                Log.Err(e);
                // If the hardware id cannot be read, a random id in 1..16777213 is used, so the
                // packet is still built.
                Random r = new Random();
                packPC.ClientID = (uint)r.Next(1, 16777214);
            }

            packPC.SerialDev = serialDevice;
            packPC.NetPackType = (UInt16)command;
            // The CRC field is serialized too but dropped before hashing, so every other field
            // must be set before this line.
            byte[] tempBytes = Serializer.ToRaw(packPC);

            //Убираем лишние байты
            byte[] msg = tempBytes.Skip(2).Take(tempBytes.Length-2).ToArray();
            packPC.CRC16 = (UInt16)Crc.Kcrc16ft(0, msg);
            return packPC;
        }
    }


    /// <summary>
    /// Pack = 1 gives a 14-byte layout with CRC16 first, so CreatePack skips exactly its first 2
    /// bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    [Serializable]
    public class PackToConfigServer
    {
        public UInt16 CRC16 = 0;
        public UInt16 TypeDevFormally = 0;
        public UInt32 SerialDev = 0;
        public UInt16 NetPackType = 0;
        public UInt32 ClientID;
    }
}
