/*
 * Converts an integer turbulence value to and from one unsigned octet, with factor 1 in both
 * directions.
 */
using System;

namespace AsterixTranscoder
{
    public class Turbulence : FixedLengthDataField
    {
        protected int?                         turbulence;

        public Turbulence(byte[] data) : base(data) {}

        public Turbulence(params Object[] b): base (b){}

        public override void SetBytes(byte[] b)
        {
            turbulence = (int)Tools.ProcessOctet(b, 1, 0, false);
        }

        public override void SetObject(params Object[] p)
        {
            // p[0] must be a boxed int; the 8-bit unsigned width holds 0 to 255.
            turbulence = (int)p[0];
            this.data = Tools.GetBytes(turbulence.Value, 8, 0, 1, false);
        }
        
        public bool GetTurbulence(out int turbulence)
        {
            // Returns false only while no value has been set.
            turbulence = 0;
            try { turbulence = this.turbulence.Value; }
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
