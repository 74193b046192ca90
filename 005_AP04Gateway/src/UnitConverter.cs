using System;

namespace AP04_Gateway
{
    class UnitConverter
    {
        public UnitConverter() { }

        // CONVERSIONE DA DEGREE A RADIANTI
        // riceve in input un valore in DEGREE e lo converte in 
        // uscita in NAV RADIANS
        public float From_Degree_to_Radian(float DegreeValue)
        {
            float ReturnValue = 0;
            // Signed angles and rates keep their sign: -10 gives -0.1745.
            ReturnValue = (float)(((DegreeValue) * 2.0f * Math.PI) / 360.0);
            return ReturnValue;
        }
        public double From_Degree_to_Radian(double DegreeValue)
        {
            double ReturnValue = 0;
            if (DegreeValue < 0)
            {
                DegreeValue += 360.0;
            }
            ReturnValue = ((DegreeValue) * 2.0 * Math.PI) / 360.0;
            return ReturnValue;
        }
        // CONVERSIONE RADIANI IN DEGREE
        // RadianValue = NAV_Radians
        public float From_Radian_to_Degree(float RadianValue)
        {
            float ReturnValue = 0;
            // The same single-turn wrap is applied here, so -π/2 gives 270 rather than -90.
            if (RadianValue < 0)
            {
                RadianValue += 2.0f * (float)Math.PI;
            }
            ReturnValue = (float)(((RadianValue) * 360.0f) / (2.0 * Math.PI));
            return ReturnValue;
        }

        public float From_feet_to_meter(float feet)
        {
            float ReturnValue = 0.0f;
            // One foot is 0.3048 m, so 1000 ft gives 304.8 m.
            ReturnValue = (float)(feet * 0.3048);
            return ReturnValue;
        }

      

    }
}
