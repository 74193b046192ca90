/*
 * Converts degrees to radians, radians to degrees and feet to metres; the float overloads compute
 * in double and cast the result back.
 */
using System;

namespace VirtualAutopilotLite.FlightGear
{
    class UnitConverter
    {
        public UnitConverter() { }
        /// <summary>
        /// Example: 180 degrees gives π, about 3.1416.
        /// </summary>
        public float From_Degree_to_Radian(float DegreeValue)
        {
            float out_value = 0;
            out_value = (float)(DegreeValue * 2 * Math.PI / 360.0);
            return out_value;
        }

        public double From_Degree_to_Radian(double DegreeValue)
        {
            double out_value = 0;
            out_value = DegreeValue * 2 * Math.PI / 360.0;
            return out_value;
        }

        public float From_Radian_to_Degree(float RadianValue)
        {
            float out_value = 0;
            out_value = (float)(RadianValue * 360.0 / (2.0 * Math.PI));
            return out_value;
        }

        /// <summary>
        /// One foot is 0.3048 m, so 1000 ft gives 304.8.
        /// </summary>
        public float From_feet_to_meter(float feet)
        {
            float out_value = 0;
            out_value = (float)(feet * 0.3048);
            return out_value;
        }
    }

}
