/*
 * Converts a flight level between a double and signed two-byte data, with decode and encode both
 * passing the 0.25 factor and the signed flag.
 */
using System;

namespace AsterixTranscoder
{
    public class FlightLevel : FixedLengthDataField
    {
        private static readonly double           FLIGHT_LEVEL_RES = 0.25;

        protected double                        flightLevel;

        public FlightLevel(byte[] data) : base(data) { }
        
        public FlightLevel(params Object[] b): base (b){}

        public override void SetBytes(byte[] b)
        {
            flightLevel = Tools.ProcessOctet(b, FlightLevel.FLIGHT_LEVEL_RES, 0, true);
        }

        public override void SetObject(params Object[] p)
        {
            // p[0] must be a boxed double; a boxed int fails the unboxing cast. With 16 signed
            // bits in steps of 0.25, values span -8192 to 8191.75.
            flightLevel = (Double)p[0];
            data = Tools.GetBytes(flightLevel, 16, 0, FlightLevel.FLIGHT_LEVEL_RES, true);
        }
        
        public bool GetFlightLevel(out double flightLevel)
        {
            flightLevel = 0;
            try { flightLevel = this.flightLevel; }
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
