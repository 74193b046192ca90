/*
 * Turns one split FlightGear telemetry record into the shared Parameters object taken from the
 * GlobalArea_VAS singleton. Each group of values is published through the Publisher singleton as
 * soon as that group is filled. Entries are read by fixed index: angles from 0–2, accelerations
 * from 3–5, turn rates from 6–8, mission time from 14, position from 15–17, north/east/down speed
 * from 18–20, airspeeds from 21–22 and wind from 23–25. Entries 9–13 are not read. Parsing always
 * uses the en-US culture, so the feed must use '.' as the decimal separator whatever the local
 * culture is.
 */
using System;
using System.Globalization;
using System.Reflection;
using log4net;

namespace VirtualAutopilotLite.FlightGear
{
    /// <summary>
    /// Class responsible for reading the data that comes from FlightGear
    /// and sending it to the Publisher.
    /// </summary>
    public class FGParameters
    {
        private static readonly ILog log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private Parameters param = GlobalArea_VAS.getInstance().parameters;
        private Publisher p = Publisher.getInstance();

        /// <summary>
        /// Constructor. There is nothing special for now.
        /// </summary>
        public FGParameters()
        {
           
        }

        /// <summary>
        /// Function responsible for filling the parameters with all data read from
        /// FlightGear and publishing them.
        /// </summary>
        /// <param name="buf">Data read from FlightGear in an array of strings.</param>
        public void Create(string[] buf)
        {
            // A parse failure, or a record with fewer than 26 entries, jumps to the catch. Groups
            // already published keep their new values, and the later ones keep their previous
            // values.
            try
            {
                // Converts degrees to radians: "90" becomes 90·π/180 ≈ 1.5708.
                param.uavAngles.Roll = (float)((float.Parse(buf[0], NumberStyles.Float, new CultureInfo("en-US")) * Math.PI) / 180);
                param.uavAngles.Pitch = (float)((float.Parse(buf[1], NumberStyles.Float, new CultureInfo("en-US")) * Math.PI) / 180);
                param.uavAngles.Yaw = (float)((float.Parse(buf[2], NumberStyles.Float, new CultureInfo("en-US")) * Math.PI) / 180);

                p.Uavangles();

                param.uavAcceleration.X = float.Parse(buf[3], NumberStyles.Float, new CultureInfo("en-US"));
                param.uavAcceleration.Y = float.Parse(buf[4], NumberStyles.Float, new CultureInfo("en-US"));
                param.uavAcceleration.Z = float.Parse(buf[5], NumberStyles.Float, new CultureInfo("en-US")); ;

                p.Uavacceleration();

                param.uavRateTurn.X = float.Parse(buf[6], NumberStyles.Float, new CultureInfo("en-US"));
                param.uavRateTurn.Y = float.Parse(buf[7], NumberStyles.Float, new CultureInfo("en-US"));
                param.uavRateTurn.Z = float.Parse(buf[8], NumberStyles.Float, new CultureInfo("en-US"));

                p.Uavrateturn();

                // Converts seconds to whole milliseconds: "12.3456" becomes 12345.6 and then
                // 12346, since Convert.ToInt32 rounds to the nearest integer.
                param.missionTime.Timef = Convert.ToInt32(float.Parse(buf[14], NumberStyles.Float, new CultureInfo("en-US")) * 1000);

                p.Missiontime();

                // Latitude and longitude are kept as doubles in radians, unlike the float angle
                // fields above.
                param.uavPosition.Latitude = (double.Parse(buf[15], NumberStyles.Float, new CultureInfo("en-US")) * Math.PI) / 180;
                param.uavPosition.Longitude = (double.Parse(buf[16], NumberStyles.Float, new CultureInfo("en-US")) * Math.PI) / 180;
                
                // The same entry fills both the pressure altitude and the plain altitude.
                param.uavPosition.Press_Altitude = float.Parse(buf[17], NumberStyles.Float, new CultureInfo("en-US"));
                param.uavPosition.Altitude = float.Parse(buf[17], NumberStyles.Float, new CultureInfo("en-US"));

                p.Uavposition();

                param.uavSpeed.North = float.Parse(buf[18], NumberStyles.Float, new CultureInfo("en-US"));
                param.uavSpeed.East = float.Parse(buf[19], NumberStyles.Float, new CultureInfo("en-US"));
                param.uavSpeed.Down = float.Parse(buf[20], NumberStyles.Float, new CultureInfo("en-US"));

                p.Uavspeed();

                param.airSpeed.Ind_speed = float.Parse(buf[21], NumberStyles.Float, new CultureInfo("en-US"));
                param.airSpeed.True_speed = float.Parse(buf[22], NumberStyles.Float, new CultureInfo("en-US"));

                p.Airspeed();

                param.windEstimated.North = float.Parse(buf[23], NumberStyles.Float, new CultureInfo("en-US"));
                param.windEstimated.East = float.Parse(buf[24], NumberStyles.Float, new CultureInfo("en-US"));
                param.windEstimated.Down = float.Parse(buf[25], NumberStyles.Float, new CultureInfo("en-US"));
                                
                p.Windestimated();
            }
            catch (Exception e)
            {
                // Only the message is logged and nothing is rethrown, so the caller gets no sign
                // that the record was applied only in part.
                log.Error("Error at parsing FG data: " + e.Message);
            }
        }   
    }
}
