using System;
using System.Linq;
using System.Text;

namespace AsterixTranscoder
{
    /// <summary>
    /// One unsigned octet, RESOLUTION per LSB. Raw 0x80 (128) decodes to about 0.4993.
    /// </summary>
    public class TimeOfDayAccuracy : FixedLengthDataField
    {
        private static readonly double RESOLUTION = 0.003900625;

        /// <summary>
        /// This field is public, so it can be set without going through SetObject, and in that case
        /// data is not updated to match.
        /// </summary>
        public double? timeOfDayAccuracy = null;



        /// <summary>
        /// Constructor Method
        /// Constructs TimeOfDayAccuracy object from an octet byte array
        /// </summary>
        /// <param name="data">Byte Array that is supposed to have the format of TimeOfDayAccuracy</param>
        public TimeOfDayAccuracy(byte[] data)
            : base(data)
        {
        }

        /// <summary>
        /// Constructor Method
        /// </summary>
        /// <param name="b">The TimeOfDayAccuracy</param>
        public TimeOfDayAccuracy(params Object[] b) : base(b) { }


        /// <summary>
        /// Sets the object values from a byte array
        /// </summary>
        /// <param name="b"></param>
        public override void SetBytes(byte[] b)
        {
            timeOfDayAccuracy = Tools.ProcessOctet(b, RESOLUTION, 0, false);
        }

        /// <summary>
        /// Sets the object values from a series of parameters
        /// </summary>
        /// <param name="p"></param>
        public override void SetObject(params Object[] p)
        {
            timeOfDayAccuracy = (double)p[0];
            // Uses floor(value / RESOLUTION), so 0.5 encodes as 128. Results of 256 or more keep
            // only their low octet.
            data = Tools.GetBytes((double)timeOfDayAccuracy, 8, 0, RESOLUTION, false);
            
        }

        /// <summary>
        /// Returns the transcoded timeOfDayAccuracy
        /// </summary>
        /// <param name="timeOfDayAccuracy">the timeOfDayAccuracy</param>
        /// <returns></returns>
        public bool GetTimeOfDayAccuracy(out double timeOfDayAccuracy)
        {
            // Returns false when no accuracy has been set.
            timeOfDayAccuracy = 0;
            try
            {
                timeOfDayAccuracy = (double)this.timeOfDayAccuracy;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns True if the DataItem is compulsory
        /// </summary>
        /// <returns></returns>
        public static bool IsCompulsory()
        {
            return false;
        }
    }
}
