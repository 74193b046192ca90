/*
 * Holds a flag, a 2-bit altitude source and a signed 13-bit altitude in two octets. The first
 * octet carries the flag in bit 7, the source in bits 6 and 5, and the altitude's upper five bits;
 * the second octet holds the rest of the altitude. SetBytes and SetObject read and build this same
 * layout, and the getters return false while a value is null.
 */
using System;

namespace AsterixTranscoder
{
    public class IntermediateStateSelectedAltitude : FixedLengthDataField
    {
        public enum eSource
        {
            UNKNOWN,
            AIRCRAFT_ALTITUDE,
            FCMU_MSP_SELECTED_ALTITUDE,
            FMS_SELECTED_ALTITUDE,
        }

        /// <summary>
        /// With 13 signed bits in steps of 25, altitudes range from -102400 to 102375.
        /// </summary>
        private static readonly int                     ALTITUDE_RES = 25;

        protected bool?                                 SAS;
        protected eSource?                              source;
        protected int?                                  altitude;

        public IntermediateStateSelectedAltitude(byte[] data) : base(data) {}

        public IntermediateStateSelectedAltitude(params Object[] b) : base(b) {}

        public override void SetBytes(byte[] b)
        {
            byte[] temp0 = new byte[] { b[0] };
            if((int)Tools.ProcessOctet(temp0, 1, 0x80, false) == 0x80)
                SAS = true;
            else
                SAS = false;
            temp0 = new byte[] { b[0] };
            // Enum position n matches n × 0x20, so 0x40 gives FCMU_MSP_SELECTED_ALTITUDE; all four
            // values the mask can leave are covered.
            switch((ushort)Tools.ProcessOctet(temp0, 1, 0x60, false))
            {
                case 0x00: source = eSource.UNKNOWN; break;
                case 0x20: source = eSource.AIRCRAFT_ALTITUDE; break;
                case 0x40: source = eSource.FCMU_MSP_SELECTED_ALTITUDE; break;
                case 0x60: source = eSource.FMS_SELECTED_ALTITUDE; break;
            }
            // The 0x1F mask keeps the altitude bits of the first octet. The value is read signed
            // and scaled by 25.
            altitude = (int)Tools.ProcessOctet(b, IntermediateStateSelectedAltitude.ALTITUDE_RES, 0x1F, true);
        }

        public override void SetObject(params Object[] p)
        {
            // p must be a boxed bool, an eSource and a boxed int, in that order.
            SAS = (bool)p[0];
            source = (eSource)p[1];
            altitude = (int)p[2];

            byte[] altitudeA = Tools.GetBytes(altitude.Value, 13, 0, IntermediateStateSelectedAltitude.ALTITUDE_RES, true);
            // Combines the flag at bit 7, the source position placed at bits 6 and 5 as the decode
            // switch expects, and the altitude's first byte.
            byte aux1 = (byte)(Tools.GetBytes(SAS.Value, 7) | Tools.GetBytes((int)source.Value, 2, 5, 1, false)[1] | altitudeA[0]);
            data = new byte[] { aux1, altitudeA[1] };
        }

        public bool GetSAS(out bool sas)
        {
            sas = false;
            try { sas = SAS.Value; }
            catch (Exception)
            { return false; }
            return true;
        }

        public bool GetSource(out eSource source)
        {
            source = eSource.UNKNOWN;
            try { source = this.source.Value; }
            catch (Exception)
            { return false; }
            return true;
        }

        public bool GetAltitude(out int altitude)
        {
            altitude = 0;
            try { altitude = this.altitude.Value; }
            catch (Exception)
            { return false; }
            return true;
        }

        public static bool IsCompulsory() { return false; }
    }
}
