/*
 * Holds a time value carried as a three-byte count in steps of 2^-7. SetBytes scales the count by
 * RESOLUTION. SetObject takes a Double, stores it and encodes it into 24 bits. For example, 3600.5
 * corresponds to 3600.5 * 128 = 460864 counts. The getter returns false until one of the two has
 * run.
 */
using System;
using System.Text;

namespace AsterixTranscoder
{
    public class TimeOfDay : FixedLengthDataField
    {
        #region Constructors
        public TimeOfDay(Byte[] data)
            :base(data)
        {
        }

        public TimeOfDay(params Object[] b)
            :base(b)
        {
        }
        #endregion
        public override void SetBytes(Byte[] b)
        {
            this.timeOfDay = Tools.ProcessOctet(b, RESOLUTION, 0, false);
        }

        public override void SetObject(params Object[] p)
        {
            // p[0] must be a boxed Double; an Int32 throws InvalidCastException.
            this.timeOfDay = (Double)p[0];
            this.data = Tools.GetBytes((Double)this.timeOfDay, 24, 0, RESOLUTION, false);
        }

        public Boolean GetTimeOfDay(out Double timeOfDay)
        {
            timeOfDay = 0;
            try
            {
                timeOfDay = (Double)this.timeOfDay;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        #region Static Methods
        public static Boolean IsCompulsory()
        {
            return true;
        }
        #endregion
        /// <summary>
        /// 2^-7 = 0.0078125 per count.
        /// </summary>
        private static readonly Double RESOLUTION = Math.Pow(2, -7);

        protected Nullable<Double> timeOfDay = null;
    }
}
