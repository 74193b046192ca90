/*
 * Converts speeds and lengths between units through factor tables indexed by enum value. Each
 * entry is how many of that unit make one metre per second or one metre. Conversion divides by the
 * source factor and multiplies by the destination factor, so array order must match enum order.
 */
using System;

namespace Utils
{
    public static class Units
    {
        public enum Speed { ms, kt, mph };
        public static Speed StrToSpeed(string s)
        {
            if (s == "ms") return Speed.ms;
            else if (s == "kt") return Speed.kt;
            else if (s == "mph") return Speed.mph;
            else throw new Exception("Unknown speed units (" + s + ").");
        }
        /// <summary>
        /// Index order ms, kt, mph; 10 m/s to kt gives 10 / 1 * 1.943844 = 19.44.
        /// </summary>
        public static double[] speedFactor = { 1, 1.943844, 2.236936 };
        public static string SpeedToStr(Speed s)
        {
            switch (s) { 
                case Speed.ms: { return "ms"; }
                case Speed.kt: { return "kt"; }
                case Speed.mph: { return "mph"; }
                default: throw new ArgumentException("s");
            }
        }
        public static double SpeedConvert(double val, 
                Speed src, Speed dst)
        {
            return val / speedFactor[(int)src] * speedFactor[(int)dst];
        }

        public enum Length { m, nm, ft };
        public static Length StrToLength(string s)
        {
            if (s == "m") return Length.m;
            else if (s == "nm") return Length.nm;
            else if (s == "ft") return Length.ft;
            else throw new Exception("Unknown length units (" + s + ").");
        }
        /// <summary>
        /// Index order m, nm, ft; 1000 ft to m gives 1000 / 3.28084 * 1, about 304.8.
        /// </summary>
        public static double[] lengthFactor = { 1, 0.00054, 3.28084 };
        public static string LengthToStr(Length l)
        {
            switch (l) {
                case Length.m: { return "m"; }
                case Length.nm: { return "nm"; }
                case Length.ft: { return "ft"; }
                default: throw new ArgumentException("l");
            }
        }
        public static double LengthConvert(double val,
                Length src, Length dst)
        {
            return val / lengthFactor[(int)src] * lengthFactor[(int)dst];
        }
    }
}
