/*
 * Stores five flags in bits 4 to 0 of a single octet. SetBytes tests each bit by masking it and
 * comparing the result with the mask. SetObject ORs each flag back into the same bit position.
 * Bits 7 to 5 are not read. Each getter reports false only while its flag is null, which ends once
 * either constructor has run.
 */
using System;

namespace AsterixTranscoder
{
    public class LinkTechnologyIndicator : FixedLengthDataField
    {
        protected bool?                         DTI;
        protected bool?                         MDS;
        protected bool?                         UAT;
        protected bool?                         VDL;
        protected bool?                         OTR;

        public LinkTechnologyIndicator(byte[] data) : base(data) { }

        public LinkTechnologyIndicator(params Object[] b): base (b){}

        public override void SetBytes(byte[] b)
        {
            // Example: an octet of 0x14 sets DTI and UAT and leaves MDS, VDL and OTR false.
            if ((int)Tools.ProcessOctet(b, 1, 0x10, false) == 0x10)
                DTI = true;
            else
                DTI = false;
            if ((int)Tools.ProcessOctet(b, 1, 0x08, false) == 0x08)
                MDS = true;
            else
                MDS = false;
            if ((int)Tools.ProcessOctet(b, 1, 0x04, false) == 0x04)
                UAT = true;
            else
                UAT = false;
            if ((int)Tools.ProcessOctet(b, 1, 0x02, false) == 0x02)
                VDL = true;
            else
                VDL = false;
            if ((int)Tools.ProcessOctet(b, 1, 0x01, false) == 0x01)
                OTR = true;
            else
                OTR = false;
        }

        public override void SetObject(params Object[] p)
        {
            // p must hold five boxed bools in the order DTI, MDS, UAT, VDL, OTR; a shorter array
            // throws IndexOutOfRangeException.
            DTI = (bool)p[0];
            MDS = (bool)p[1];
            UAT = (bool)p[2];
            VDL = (bool)p[3];
            OTR = (bool)p[4];

            // The second argument is the bit position, matching the masks 0x10 down to 0x01 used
            // in SetBytes.
            data = new byte[] { (byte)(Tools.GetBytes(DTI.Value, 4) | Tools.GetBytes(MDS.Value, 3) | Tools.GetBytes(UAT.Value, 2) | Tools.GetBytes(VDL.Value, 1) | Tools.GetBytes(OTR.Value, 0)) };
        }
        /// <summary>
        /// The out value is false both when DTI is clear and when it is unset; only the return
        /// value tells these apart.
        /// </summary>
        public bool GetDTI(out bool DTI)
        {
            DTI = false;
            try { DTI = this.DTI.Value; }
            catch(Exception)
            { return false; }
            return true;
        }

        public bool GetMDS(out bool MDS)
        {
            MDS = false;
            try { MDS = this.MDS.Value; }
            catch(Exception)
            { return false; }
            return true;
        }

        public bool GetUAT(out bool UAT)
        {
            UAT = false;
            try { UAT = this.UAT.Value; }
            catch(Exception)
            { return false; }
            return true;
        }

        public bool GetVDL(out bool VDL)
        {
            VDL = false;
            try { VDL = this.VDL.Value; }
            catch(Exception)
            { return false; }
            return true;
        }

        public bool GetOTR(out bool OTR)
        {
            OTR = false;
            try { OTR = this.OTR.Value; }
            catch(Exception)
            { return false; }
            return true;
        }

        /// <summary>
        /// Returns true, marking this item as compulsory.
        /// </summary>
        public static bool IsCompulsory()
        {
            return true;
        }
    }
}
