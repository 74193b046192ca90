/*
 * Holds one fixed-length item made of three flags and an altitude, and converts between its byte
 * form and typed values. SetBytes reads the flags from the first byte and the altitude through
 * Tools.ProcessOctet. SetObject takes the values in the order MV, AH, AM, altitude and rebuilds a
 * two-byte data array. The nullable fields stay null until one of those setters runs, and each Get
 * accessor reports that case by returning false.
 */
using System;
using System.Text;

namespace AsterixTranscoder
{
    public class FinalStateSelectedAltitude : FixedLengthDataField
    {
        /// <summary>
        /// These stay null until SetBytes or SetObject assigns them, and the accessors use that
        /// null to signal an unset value.
        /// </summary>
        protected bool? MV, AH, AM;
        protected int? altitude;

        public FinalStateSelectedAltitude(byte[] data)
            : base(data)
        {

        }

        public FinalStateSelectedAltitude(params object[] b)
            : base(b)
        {

        }

        public override void SetBytes(byte[] b)
        {
            byte[] b1 = new byte[1];
            b1[0] = b[0];
            if (Tools.ProcessOctet(b1, 1, 128, false) == 128)
                MV = true;
            else
                MV = false;

            b1 = new byte[1];
            b1[0] = b[0];
            if (Tools.ProcessOctet(b1, 1, 64, false) == 64)
                AH = true;
            else
                AH = false;

            b1 = new byte[1];
            b1[0] = b[0];
            if (Tools.ProcessOctet(b1, 1, 32, false) == 32)
                AM = true;
            else
                AM = false;

            altitude = (int)(Tools.ProcessOctet(b, 1 + 5 + 2 + 1 + 16, 0x1F, true));
        }

        private static readonly int ALTITUDE_RES = 25;

        public override void SetObject(params object[] p)
        {
            MV = (bool)(p[0]);
            AH = (bool)(p[1]);
            AM = (bool)(p[2]);
            altitude = (int)(p[3]);

            byte[] b1 = Tools.GetBytes((int)altitude, 13, 0, (double)ALTITUDE_RES, true);

            // The three flags go into bits 7, 6 and 5 and are ORed with b1[0], so they share the
            // first byte with the first byte of the encoded altitude.
            byte b = (byte)(Tools.GetBytes((bool)MV, 7) | Tools.GetBytes((bool)AH, 6) | Tools.GetBytes((bool)AM, 5) | b1[0]);
            this.data = new byte[2] { b, b1[1] };
        }

        public bool GetMV(out bool MV)
        {
            MV = false;

            // Casting a null nullable throws. The catch turns that into a false return, and MV
            // keeps its false default.
            try
            {
                MV = (bool)this.MV;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public bool GetAH(out bool AH)
        {
            AH = false;

            try
            {
                AH = (bool)this.AH;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public bool GetAM(out bool AM)
        {
            AM = false;

            try
            {
                AM = (bool)this.AM;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public bool GetAltitude(out int altitude)
        {
            altitude = 0;

            try
            {
                altitude = (int)this.altitude;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This is declared with new because a static member cannot override the base version, and
        /// it hides that version.
        /// </summary>
        public static new bool IsCompulsory()
        {
            return false;
        }
    }
}
