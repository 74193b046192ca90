/*
 * Reads and writes a one-octet item with flags NAV and NVB in bits 7 and 6 and an extension flag
 * FX in bit 0. On encode with FX set, the next item, itself a TrajectoryIntentStatus, is appended
 * to the caller's list, so a chain of such octets can be built. Decoding reads only b[0].
 */
using System;
using System.Collections.Generic;

namespace AsterixTranscoder
{
    public class TrajectoryIntentStatus : ExtendedLengthDataField
    {
        protected bool?                     NAV;
        protected bool?                     NVB;
        protected bool?                     FX;

        public TrajectoryIntentStatus(byte[] data) : base(data) {}

        public TrajectoryIntentStatus(List<DataFields> secondaries, params Object[] b): base (secondaries, b){}

        public override void SetBytes(byte[] b)
        {
            byte[] temp0 = new byte[] { b[0] };
            if ((int)Tools.ProcessOctet(temp0, 1, 0x80, false) == 0x80)
                NAV = true;
            else
                NAV = false;
            temp0 = new byte[] { b[0] };
            if ((int)Tools.ProcessOctet(temp0, 1, 0x40, false) == 0x40)
                NVB = true;
            else
                NVB = false;
            temp0 = new byte[] { b[0] };
            if ((int)Tools.ProcessOctet(temp0, 1, 0x01, false) == 0x01)
                FX = true;
            else
                FX = false;
        }

        public override void SetObject(params Object[] p)
        {
            NAV = (bool)p[0];
            NVB = (bool)p[1];
            FX = (bool)p[2];

            // When FX is true, p[3] must be a TrajectoryIntentStatus; it goes into the list passed
            // to the constructor, which the caller still holds.
            if(FX.Value) secondaries.Add((TrajectoryIntentStatus)p[3]);

            // Bit positions 7, 6 and 0 correspond to the masks 0x80, 0x40 and 0x01 tested in
            // SetBytes; for example, NAV and FX set give 0x81.
            this.data = new byte[] { (byte)(Tools.GetBytes(NAV.Value, 7) | Tools.GetBytes(NVB.Value, 6) | Tools.GetBytes(FX.Value, 0)) };
        }

        public bool GetNAV(out bool NAV)
        {
            NAV = false;
            try { NAV = this.NAV.Value; }
            catch(Exception)
            { return false; }
            return true;
        }

        public bool GetNVB(out bool NVB)
        {
            NVB = false;
            try { NVB = this.NVB.Value; }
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
