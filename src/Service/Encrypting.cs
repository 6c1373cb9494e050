using System;
using System.Security.Cryptography;

namespace Fiber.Service
{
    /// <summary>
    /// Protection of the packets that go through the configuration server. The key comes from the
    /// panel's serial number, remote-control code and system id, which both ends know.
    /// EncryptBlock/DecryptBlock protect the payload of access and control commands;
    /// ScramblePacket/DescramblePacket the data area of every packet: a random non-zero open key
    /// goes into its first two bytes and the bytes between them and the CRC16 are mixed with a
    /// key stream of that open key. Both keep the length of the data.
    /// </summary>
    public class Encrypting
    {
        private static readonly Random random = new Random();
        private readonly byte[] key;

        public Encrypting(uint serNmb, uint remoteCode, uint sysId)
        {
            var seed = new byte[12];
            BitConverter.GetBytes(serNmb).CopyTo(seed, 0);
            BitConverter.GetBytes(remoteCode).CopyTo(seed, 4);
            BitConverter.GetBytes(sysId).CopyTo(seed, 8);
            using (var sha = SHA256.Create())
            {
                key = new byte[16];
                Array.Copy(sha.ComputeHash(seed), key, key.Length);
            }
        }

        public void EncryptBlock(ref byte[] data)
        {
            Mix(data, 0, data.Length, 0);
        }

        public void DecryptBlock(ref byte[] data)
        {
            Mix(data, 0, data.Length, 0);
        }

        public void ScramblePacket(ref byte[] data)
        {
            ushort openKey;
            lock (random) openKey = (ushort)random.Next(1, 0x10000);
            BitConverter.GetBytes(openKey).CopyTo(data, 0);
            Mix(data, 2, data.Length - 4, openKey);
        }

        public void DescramblePacket(ref byte[] data)
        {
            ushort openKey = BitConverter.ToUInt16(data, 0);
            if (openKey == 0) return;
            Mix(data, 2, data.Length - 4, openKey);
            data[0] = 0;
            data[1] = 0;
        }

        /// <summary>
        /// XORs count bytes from offset with the AES key stream (counter mode) of the nonce.
        /// </summary>
        private void Mix(byte[] data, int offset, int count, ushort nonce)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.None;
                using (var enc = aes.CreateEncryptor())
                {
                    var counter = new byte[16];
                    var stream = new byte[16];
                    BitConverter.GetBytes(nonce).CopyTo(counter, 0);
                    for (int i = 0; i < count; i++)
                    {
                        if (i % 16 == 0)
                        {
                            BitConverter.GetBytes(i / 16).CopyTo(counter, 8);
                            enc.TransformBlock(counter, 0, 16, stream, 0);
                        }
                        data[offset + i] ^= stream[i % 16];
                    }
                }
            }
        }
    }
}
