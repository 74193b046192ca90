/*
 * Packs four status values into two octets: three 2-bit codes in the upper six bits of the first
 * octet, and a 4-bit position accuracy in the low bits of the second. SetBytes maps each masked
 * code to an enum whose declaration order matches the code. SetObject turns the enums' positions
 * back into the same bits. The getters report false while a value is still null.
 */
using System;

namespace AsterixTranscoder
{
    public class FigureOfMerit : FixedLengthDataField
    {
        [Serializable]
        public enum eAC { UNKNOWN, ACAS_NOT_OPERATIONAL, ACAS_OPERATIONAL, INVALID };
        [Serializable]
        public enum eMN { UNKNOWN, MULTIPLE_NAVIGATIONAL_AIDS_NOT_OPERATING, MULTIPLE_NAVIGATIONAL_AIDS_OPERATING, INVALID };
        [Serializable]
        public enum eDC { UNKNOWN, DIFFERENTIAL_CORRECTION, NOT_DIFFERENTIAL_CORRECTION, INVALID};

        /// <summary>
        /// Null until SetBytes or SetObject runs. Field initializers run before the base
        /// constructor calls those overrides, so this null does not overwrite decoded values.
        /// </summary>
        protected eAC?                          ac = null;
        protected eMN?                          mn = null;
        protected eDC?                          dc = null;
        protected ushort?                       positionAccuracy;

        public FigureOfMerit(byte[] data) : base(data) {}

        public FigureOfMerit(params Object[] b): base (b) {}

        public override void SetBytes(byte[] b)
        {
            byte[] temp0 = new byte[] { b[0] };
            // Cases are the masked but unshifted bits, so enum position n matches n × 0x40, and
            // the four cases cover every value the mask leaves. Bits 1 and 0 of the first octet
            // are not read.
            switch((ushort)Tools.ProcessOctet(temp0, 1, 0xC0, false))
            {
                case 0x00: ac = eAC.UNKNOWN; break;
                case 0x40: ac = eAC.ACAS_NOT_OPERATIONAL; break;
                case 0x80: ac = eAC.ACAS_OPERATIONAL; break;
                case 0xC0: ac = eAC.INVALID; break;
            }
            temp0 = new byte[] { b[0] };
            switch((ushort)Tools.ProcessOctet(temp0, 1, 0x30, false))
            {
                case 0x00: mn = eMN.UNKNOWN; break;
                case 0x10: mn = eMN.MULTIPLE_NAVIGATIONAL_AIDS_NOT_OPERATING; break;
                case 0x20: mn = eMN.MULTIPLE_NAVIGATIONAL_AIDS_OPERATING; break;
                case 0x30: mn = eMN.INVALID; break;
            }
            temp0 = new byte[] { b[0] };
            // Example: a first octet of 0x84 gives ACAS_OPERATIONAL, UNKNOWN for MN and
            // DIFFERENTIAL_CORRECTION for DC.
            switch((ushort)Tools.ProcessOctet(temp0, 1, 0x0C, false))
            {
                case 0x00: dc = eDC.UNKNOWN; break;
                case 0x04: dc = eDC.DIFFERENTIAL_CORRECTION; break;
                case 0x08: dc = eDC.NOT_DIFFERENTIAL_CORRECTION; break;
                case 0x0C: dc = eDC.INVALID; break;
            }
            temp0 = new byte[] { b[1] };
            // The position accuracy sits in bits 3 to 0 of the second octet, b[1].
            positionAccuracy = (ushort)Tools.ProcessOctet(temp0, 1, 0x0F, false);
        }

        public override void SetObject(params Object[] p)
        {
            ac = (eAC)p[0];
            mn = (eMN)p[1];
            dc = (eDC)p[2];
            // p must hold three enums and a boxed ushort at index 3; a boxed int there fails the
            // unboxing cast.
            positionAccuracy = (ushort)p[3];

            // The enum positions are passed with 6, 4 and 2 to match the 0x40, 0x10 and 0x04 steps
            // of the decode switches, so ACAS_OPERATIONAL (2) corresponds to 0x80.
            byte aux1 = (byte)(Tools.GetBytes((int)ac.Value, 2, 6, 1, false)[1] | Tools.GetBytes((int)mn.Value, 2, 4, 1, false)[1] | Tools.GetBytes((int)dc.Value, 2, 2, 1, false)[1]);
            byte aux2 = Tools.GetBytes(positionAccuracy.Value, 4, 0, 1)[0];

            // Encoding produces 2 bytes, and decoding reads both of them.
            this.data = new byte[] { aux1, aux2 };
        }
        
        /// <summary>
        /// The out value stays UNKNOWN and the result is false when the field is null, since Value
        /// then throws InvalidOperationException.
        /// </summary>
        public bool GetAC(out eAC ac)
        {
            ac = eAC.UNKNOWN;
            try { ac = this.ac.Value; }
            catch(Exception)
            { return false; }
            return true;
        }
        
        public bool GetMN(out eMN mn)
        {
            mn = eMN.UNKNOWN;
            try { mn = this.mn.Value; }
            catch(Exception)
            { return false; }
            return true;
        }
        
        public bool GetDC(out eDC dc)
        {
            dc = eDC.UNKNOWN;
            try { dc = this.dc.Value; }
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
