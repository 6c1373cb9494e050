/*
 * Computes the two check sums used in panel packets, CRC-8 bit by bit and CRC-16 through a
 * 256-entry table. Each method starts from the caller's init value and returns it unchanged when
 * the data is empty.
 */
namespace Fiber.Service
{
    /// <summary>
    /// Check sums of the panel's packets: CRC-8 of the header (Dallas/Maxim 1-Wire, polynomial
    /// x^8+x^5+x^4+1, reflected) and CRC-16 of the data area (CCITT polynomial 0x1021).
    /// </summary>
    public static class Crc
    {
        /// <summary>
        /// Built once, when the class is first used.
        /// </summary>
        private static readonly ushort[] table16 = CreateTable16();

        private static ushort[] CreateTable16()
        {
            var table = new ushort[256];
            for (int i = 0; i < 256; i++)
            {
                // Entry i is the MSB-first remainder of byte i shifted into the high byte.
                ushort crc = (ushort)(i << 8);
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
                table[i] = crc;
            }
            return table;
        }

        /// <summary>
        /// init is cut to its low byte.
        /// </summary>
        public static int DowCrc8(int init, byte[] data)
        {
            byte crc = (byte)init;
            foreach (byte b in data)
            {
                byte x = b;
                for (int bit = 0; bit < 8; bit++)
                {
                    // Compares the low bits of the running value and the input, because the
                    // reflected form feeds bits LSB-first.
                    bool mix = ((crc ^ x) & 1) != 0;
                    crc >>= 1;
                    // 0x8C is the reflected form of the polynomial x^8+x^5+x^4+1.
                    if (mix) crc ^= 0x8C;
                    x >>= 1;
                }
            }
            return crc;
        }

        public static int Kcrc16ft(int init, byte[] data)
        {
            ushort crc = (ushort)init;
            foreach (byte b in data)
                crc = (ushort)((crc << 8) ^ table16[((crc >> 8) ^ b) & 0xFF]);
            return crc;
        }
    }
}
