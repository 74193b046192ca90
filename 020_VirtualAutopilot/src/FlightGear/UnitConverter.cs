using System;
using USAL;

namespace VirtualAutopilot.FlightGear
{
    /// <summary>     Unit Converter for VAS    
    /// Degree-Radian and feet-meter
    /// </summary>
    internal class UnitConverter
    {
        /// <summary>
        /// Stateless. Each method is a pure unit conversion.
        /// </summary>
        public UnitConverter()
        { }


        /// <summary>     From_Degree_to_Radian Convert 
        /// Careful because "Radian Value conversion" can be both INPUTS/OUTPUT parameters both
        /// </summary>
        public float From_Degree_to_Radian(float DegreeValue)
        {
            float RadianValue = 0;
            // For example, 180 degrees gives pi, about 3.14159. The result is narrowed to float.
            RadianValue = (float)(((DegreeValue) * 2 * Math.PI) / (360));
            return RadianValue;
        }

        public double From_Degree_to_Radian(double DegreeValue)
        {
            double RadianValue = 0;
            RadianValue = ((DegreeValue) * 2 * Math.PI) / (360);
            return RadianValue;
        }

        /// <summary>     From_Radian_to_Degree Convert 
        /// Careful because "Radian Value conversion" can be both INPUTS/OUTPUT parameters both
        /// </summary>
        public float From_Radian_to_Degree(float RadianValue)
        {
            float DegreeConverted = 0;
            // For example, pi radians gives 180 degrees. There is no double overload for this
            // direction.
            DegreeConverted = (float)(RadianValue * 360 / (2 * Math.PI));
            return DegreeConverted;
        }

        /// <summary>     From_feet_to_meter Convert 
        /// From UAV coordinates to waypoint coordinates we transform feet to meters.
        /// Referred specifically to Height.
        /// </summary>
        public float From_feet_to_meter(float feet)
        {
            float feet_to_meter = 0;
            // Uses the international foot of exactly 0.3048 m, so 1000 ft gives 304.8 m.
            feet_to_meter = (float)(((feet) * 0.3048));
            return feet_to_meter;
        }
    }
}
