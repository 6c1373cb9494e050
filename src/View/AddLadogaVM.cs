/*
 * Holds dialog settings as plain properties, several of which are two views of one backing field.
 * Liter and LiterIndex share literIndex, Adr and AdrIndex share adrIndex, and RestoreTimeIndex
 * reads and writes restoreTime, so writing either member of a pair changes what the other returns.
 * TimeOut is derived from TimeOutControlIndex and ShowAdr from OneAdr, and both are recomputed on
 * each read.
 */
using System;
using System.Windows;

namespace Fiber.View
{
    public class AddLadogaVM
    {
        public int LiterIndex
        {
            get
            {
                return literIndex;
            }
            set
            {
                literIndex = value;
            }
        }
        /// <summary>
        /// Index -1 reads as 1, the same as index 0; any other index reads as index + 1, so index 3
        /// gives 4. Writes are clamped to 1..8 before value - 1 is stored, so 12 stores 7 and 0
        /// stores 0, while writes through LiterIndex are not clamped.
        /// </summary>
        public int Liter
        {
            get
            {
                if (literIndex == -1) return 1;
                return literIndex + 1;
            }
            set
            {
                if (value > 8) value = 8;
                if (value < 1) value = 1;
                literIndex = value - 1;
            }
        }
        private int literIndex = 0;

        public int TimeControl { get; set; }

        public int MissTimeIndex
        {
            get
            {
                return missTimeIndex;
            }
            set
            {
                missTimeIndex = value;
            }
        }
        private int missTimeIndex = 0;

        public SByte TimeOutControlIndex
        {
            get
            {
                return timeOutControlIndex;
            }
            set
            {
                timeOutControlIndex = value;
            }
        }
        private sbyte timeOutControlIndex = 0;

        /// <summary>
        /// Indexes below 1 give 0; otherwise each step is 20, so index 3 gives 60 and the sbyte
        /// maximum of 127 gives 2540.
        /// </summary>
        public int TimeOut
        {
            get
            {
                if (timeOutControlIndex < 1) return 0;
                return timeOutControlIndex * 20;
            }
            set { return; }
        }

        public int Miss { get; set; }

        public int Radio { get; set; }

        public int AdrIndex
        {
            get
            {
                return adrIndex;
            }
            set
            {
                adrIndex = value;
            }
        }
        /// <summary>
        /// Uses the same mapping as Liter: an index of -1 or 0 reads as 1, and writes are clamped
        /// to 1..8, so writing 9 stores index 7.
        /// </summary>
        public int Adr
        {
            get
            {
                if (adrIndex == -1) return 1;
                return adrIndex + 1;
            }
            set
            {
                if (value > 8) value = 8;
                if (value < 1) value = 1;
                adrIndex = value - 1;
            }
        }
        private int adrIndex = 0;

        private bool oneAddr;
        public bool OneAdr
        {
            get { return oneAddr; }
            set
            {
                oneAddr = value;
            }
        }

        /// <summary>
        /// Collapsed when OneAdr is true, Visible otherwise.
        /// </summary>
        public Visibility ShowAdr
        {
            get
            {
                if (oneAddr)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
            set { return; }
        }

        public byte RestoreTime
        {
            get
            {
                return restoreTime;
            }
            set
            {
                restoreTime = value;
            }
        }
        private byte restoreTime = 0;

        /// <summary>
        /// Folds restoreTime to 0 or 1, and any nonzero index written back stores 10. So a
        /// RestoreTime of 5 reads as index 1, and writing that index back turns it into 10.
        /// </summary>
        public byte RestoreTimeIndex
        {
            get
            {
                if (restoreTime == 0)
                    return 0;
                else
                    return 1;
            }
            set
            {
                if (value == 0)
                {
                    restoreTime = 0;
                }
                else
                {
                    restoreTime = 10;
                }
            }
        }
    }
}
