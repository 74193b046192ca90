/*
 * Holds one snapshot of flight telemetry as public fields and fills it from a record that has
 * already been split into text fields. The constructor seeds most fields with -999, so a snapshot
 * that Create has not filled can be told apart. Create then parses 28 strings by fixed position,
 * buf[0] through buf[27], in the order the fields are declared.
 */
using System;

namespace AP04_Gateway
{
    public class Parameters
    {
        // All initiated sets a value og -999.

        public float Roll;
        public float Pitch;
        public float Yaw;
        
        public float AccelerationX;
        public float AccelerationY;
        public float AccelerationZ;
        
        public float RateofTurnRoll;
        public float RateofTurnPitch;
        public float RateofTurnYaw;
        
        public float Aileron;
        public float Elevator;
        public float Rudder;
        public float Throttle;
        public float Flaps;

        /// <summary>
        /// Whole number set by Create to the received value times 1000, so any fraction below a
        /// thousandth is lost.
        /// </summary>
        public int Mission_time;

        /// <summary>
        /// Latitude and Longitude are doubles parsed with double.Parse, unlike the float readings,
        /// so they keep more digits of the text.
        /// </summary>
        public double Latitude;
        public double Longitude;
        public float Altitude;
        
        public float Airspeed_north;
        public float Airspeed_east;
        public float Airspeed_down;
        
        public float Indicated_airspeed;
        public float True_airspeed;
        
        public float Windestimated_north;
        public float Windestimated_east;
        public float Windestimated_down;

        public byte Autopilot_mode;

        public float Altitude_agl;

        private UnitConverter convert = new UnitConverter();
        #region constructor

        /// <summary>
        /// Initates variabels with -999
        /// </summary>
        public Parameters()
        {
            Roll = -999;
            Pitch = -999;
            Yaw = -999;

            AccelerationX = -999;
            AccelerationY = -999;
            AccelerationZ = -999;

            RateofTurnRoll = -999;
            RateofTurnPitch = -999;
            RateofTurnYaw = -999;

            Aileron = -999;
            Elevator = -999;
            Rudder = -999;
            Throttle = -999;
            Flaps = -999;
            
            Mission_time = -999;
            Latitude = -999;
            Longitude = -999;
            Altitude = -999f;

            Airspeed_north = -999;
            Airspeed_east = -999;
            Airspeed_down = -999;
            Indicated_airspeed = -999;

            True_airspeed = -999;
            
            Windestimated_north = -999;
            Windestimated_east = -999;
            Windestimated_down = -999;
            // Autopilot_mode is a byte and cannot hold -999, so it starts at 0 instead.
            Autopilot_mode = 0;
        }

        #endregion constructor

        /// <summary>
        /// Expects buf to hold at least 28 entries. Each entry is parsed with en-US culture, so the
        /// decimal separator is always '.' whatever the machine's culture. NumberStyles.Float
        /// accepts a sign, surrounding white space and an exponent such as 1.5E-3, but no thousands
        /// separators. Fields are assigned one after another, so if an entry fails, the fields
        /// before it already hold new values and the later ones keep their old ones. A failure can
        /// be a FormatException, an OverflowException, or an IndexOutOfRangeException for a short
        /// array.
        /// </summary>
        public void Create(string[] buf)
        {
            Roll = float.Parse(buf[0], System.Globalization.NumberStyles.Float, new System.Globalization.CultureInfo("en-US"));
            Pitch = float.Parse(buf[1], System.Globalization.NumberStyles.Float, new System.Globalization.CultureInfo("en-US"));
            Yaw = float.Parse(buf[2], System.Globalization.NumberStyles.Float, new System.Globalization.CultureInfo("en-US"));

            AccelerationX = float.Parse(buf[3], System.Globalization.NumberStyles.Float, new System.Globalization.CultureInfo("en-US"));
            AccelerationY = float.Parse(buf[4], System.Globalization.NumberStyles.Float, new System.Globalization.CultureInfo("en-US"));
            AccelerationZ = float.Parse(buf[5], System.Globalization.NumberStyles.Float, new System.Globalization.CultureInfo("en-US"));

            RateofTurnRoll = float.Parse(buf[6], System.Globalization.NumberStyles.Float, new System.Globalization.CultureInfo("en-US"));
            RateofTurnPitch = float.Parse(buf[7], System.Globalization.NumberStyles.Float, new System.Globalization.CultureInfo("en-US"));
            RateofTurnYaw = float.Parse(buf[8], System.Globalization.NumberStyles.Float, new System.Globalization.CultureInfo("en-US"));

            Aileron =  float.Parse(buf[9], System.Globalization.NumberStyles.Float, new System.Globalization.CultureInfo("en-US"));
            Elevator = float.Parse(buf[10], System.Globalization.NumberStyles.Float, new System.Globalization.CultureInfo("en-US"));
            Rudder = float.Parse(buf[11], System.Globalization.NumberStyles.Float, new System.Globalization.CultureInfo("en-US"));
            Throttle = float.Parse(buf[12], System.Globalization.NumberStyles.Float, new System.Globalization.CultureInfo("en-US"));
            Flaps = float.Parse(buf[13], System.Globalization.NumberStyles.Float, new System.Globalization.CultureInfo("en-US"));

            // Scales by 1000, and Convert.ToInt32 rounds to the nearest integer with halves going
            // to even: "12.3456" gives 12345.6 and then 12346. A product beyond the int range
            // throws OverflowException.
            Mission_time = Convert.ToInt32(float.Parse(buf[14], System.Globalization.NumberStyles.Float, new System.Globalization.CultureInfo("en-US")) * 1000);

            Latitude = double.Parse(buf[15], System.Globalization.NumberStyles.Float, new System.Globalization.CultureInfo("en-US"));
            Longitude = double.Parse(buf[16], System.Globalization.NumberStyles.Float, new System.Globalization.CultureInfo("en-US"));
            Altitude = float.Parse(buf[17], System.Globalization.NumberStyles.Float, new System.Globalization.CultureInfo("en-US"));

            Airspeed_north = float.Parse(buf[18], System.Globalization.NumberStyles.Float, new System.Globalization.CultureInfo("en-US"));
            Airspeed_east = float.Parse(buf[19], System.Globalization.NumberStyles.Float, new System.Globalization.CultureInfo("en-US"));
            Airspeed_down = float.Parse(buf[20], System.Globalization.NumberStyles.Float, new System.Globalization.CultureInfo("en-US"));
            Indicated_airspeed = float.Parse(buf[21], System.Globalization.NumberStyles.Float, new System.Globalization.CultureInfo("en-US"));
            True_airspeed = float.Parse(buf[22], System.Globalization.NumberStyles.Float, new System.Globalization.CultureInfo("en-US"));

            Windestimated_north = float.Parse(buf[23], System.Globalization.NumberStyles.Float, new System.Globalization.CultureInfo("en-US"));
            Windestimated_east = float.Parse(buf[24], System.Globalization.NumberStyles.Float, new System.Globalization.CultureInfo("en-US"));
            Windestimated_down = float.Parse(buf[25], System.Globalization.NumberStyles.Float, new System.Globalization.CultureInfo("en-US"));

            // Parsed directly as a byte: "4" or "4.0" gives 4, while a negative value or one above
            // 255 throws OverflowException.
            Autopilot_mode = byte.Parse(buf[26], System.Globalization.NumberStyles.Float, new System.Globalization.CultureInfo("en-US"));

            // Index 27 is the last one read, so a 27-entry record fails here after every other
            // field has already been updated.
            Altitude_agl = float.Parse(buf[27], System.Globalization.NumberStyles.Float, new System.Globalization.CultureInfo("en-US"));

        }
    }
}
