/*
 * Reads and writes a one-octet item with two flags in bits 7 and 6 and an extension flag FX in bit
 * 0. When FX is set on encode, the following TrajectoryIntentStatus item is appended to the
 * caller's list of secondaries. Decoding reads only b[0], and bits 5 to 1 are not read.
 */
using System;
using System.Collections.Generic;

namespace AsterixTranscoder
{
    public class TrajectoryIntent : ExtendedLengthDataField
    {
        protected bool?                     TIS;
        protected bool?                     TID;
        protected bool?                     FX;

        public TrajectoryIntent(byte[] data) : base(data) {}

        public TrajectoryIntent(List<DataFields> secondaries, params Object[] b): base (secondaries, b){}

        public override void SetBytes(byte[] b)
        {
            byte[] temp0 = new byte[] { b[0] };
            if ((int)Tools.ProcessOctet(temp0, 1, 0x80, false) == 0x80)
                TIS = true;
            else
                TIS = false;
            temp0 = new byte[] { b[0] };
            if ((int)Tools.ProcessOctet(temp0, 1, 0x40, false) == 0x40)
                TID = true;
            else
                TID = false;
            temp0 = new byte[] { b[0] };
            if ((int)Tools.ProcessOctet(temp0, 1, 0x01, false) == 0x01)
                FX = true;
            else
                FX = false;
        }

        public override void SetObject(params Object[] p)
        {
            TIS = (bool)p[0];
            TID = (bool)p[1];
            FX = (bool)p[2];

            // p must hold three boxed bools and, when FX is true, a TrajectoryIntentStatus at
            // index 3. The list is the one given to the constructor, so the caller sees the added
            // item.
            if(FX.Value) secondaries.Add((TrajectoryIntentStatus)p[3]);

            // Bit positions 7, 6 and 0 match the masks 0x80, 0x40 and 0x01 read in SetBytes.
            this.data = new byte[] { (byte)(Tools.GetBytes(TIS.Value, 7) | Tools.GetBytes(TID.Value, 6) | Tools.GetBytes(FX.Value, 0)) };
        }

        public bool GetTIS(out bool TIS)
        {
            TIS = false;
            try { TIS = this.TIS.Value; }
            catch(Exception)
            { return false; }
            return true;
        }

        public bool GetTID(out bool TID)
        {
            TID = false;
            try { TID = this.TID.Value; }
            catch(Exception)
            { return false; }
            return true;
        }

        public bool GetFX(out bool FX)
        {
            FX = false;
            try { FX = this.FX.Value; }
            catch(Exception)
            { return false; }
            return true;
        }

        public static bool IsCompulsory()
        {
            return false;
        }
    }
}
