/*
 * Records which data transfer units of one block have arrived. The constructor lays the units out
 * back to back from the block's offset, and a bit set in Nacks marks a unit still missing. PutDTU
 * clears that bit and counts it in Progress, and Complete holds once Progress reaches the number
 * of units.
 */
using System;
using System.Collections;

namespace Marea.FileProtocol
{
    public class Block
    {
        private DataTransferUnit[] DTU;
        private BitArray Nacks;
        private UInt16 Progress;
        public bool Complete { get 
        {
            if (Progress == Length)
                return true;
            else
                return false;
        } }

        public UInt16 Length
        {
            get { return (UInt16)DTU.Length; }
        }

        /// <summary>
        /// With Length 3, Offset 1000, DTULength 512 and DTULastLength 100, the units start at
        /// 1000, 1512 and 2024 and have sizes 512, 512 and 100; the loop stops before the last
        /// index, which takes the shorter length.
        /// </summary>
        public Block(UInt16 Length, Int32 Offset, UInt16 DTULength, UInt16 DTULastLength, bool complete)
        {
            this.DTU = new DataTransferUnit[Length];
            UInt16 i;
            for (i = 0; i < Length - 1; i++)
                this.DTU[i] = new DataTransferUnit(Offset + i * DTULength, DTULength);
            this.DTU[i] = new DataTransferUnit(Offset + i * DTULength, DTULastLength);
            if (complete)
                Progress = Length;
            else
                Progress = 0;
            Nacks = new BitArray(Length);
            Nacks.SetAll(!complete);
        }

        public void PutDTU(UInt16 dtu_number)
        {
            if (dtu_number >= DTU.Length)
            {
                throw new ArgumentOutOfRangeException("dtu_number");
            }
            lock (Nacks)
            {
                // Only a still-missing unit is counted, so a duplicate arrival does not advance
                // Progress twice.
                if (Nacks.Get(dtu_number))
                {
                    Nacks.Set(dtu_number, false);
                    Progress++;
                }
            }
        }

        public DataTransferUnit GetDTU(UInt16 dtu_number)
        {
            if (dtu_number >= DTU.Length)
            {
                throw new ArgumentOutOfRangeException("dtu_number");
            }
            {
                return DTU[dtu_number];
            }
        }

        public bool isDTUComplete(UInt16 dtu_number)
        {
            if (dtu_number >= DTU.Length)
                throw new ArgumentOutOfRangeException("dtu_number");
            return !Nacks.Get(dtu_number);
        }

        public BitArray GetNack()
        {
            lock (Nacks)
            {
                // Returns a copy taken under the lock, so the caller gets a snapshot that later
                // PutDTU calls do not change.
                return (BitArray)Nacks.Clone();
            }
        }
    }
}
