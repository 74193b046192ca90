/*
 * Parses one record of text fields into the shared parameter store and notifies subscribers group
 * by group. Each group (attitude, acceleration, turn rate, mission time, position, ground speed,
 * air speed, wind) is written in full and its publisher method is called before the next group is
 * parsed. Numbers are parsed with the en-US culture, so a '.' decimal point is read the same way
 * whatever the machine's locale. If a field fails to parse or the array is too short, the error is
 * logged; groups already published keep their new values and later groups keep their old ones.
 */
using System;
using VirtualAutopilotInterface;
using System.Globalization;

namespace VirtualAutopilot.FlightGear
{
	public class FGParameters
	{
		// For logging
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		Parameters param = GlobalArea_VAS.getInstance().parameters;
		Publisher p = Publisher.getInstance();

		public FGParameters()
		{
		}

		public void Create(string[] buf)
		{
			try{
				// Angle fields arrive in degrees and are stored in radians, for example "90"
				// becomes 90 * π / 180 ≈ 1.5708.
				param.uavAngles.Roll = (float)(float.Parse(buf[0], NumberStyles.Float, new CultureInfo("en-US")) * Math.PI / 180);
				param.uavAngles.Pitch = (float)(float.Parse(buf[1], NumberStyles.Float, new CultureInfo("en-US")) * Math.PI / 180);
				param.uavAngles.Yaw = (float)(float.Parse(buf[2], NumberStyles.Float, new CultureInfo("en-US")) * Math.PI / 180);
				p.Uavangles();
				param.uavAcceleration.X = float.Parse(buf[3], NumberStyles.Float, new CultureInfo("en-US"));
				param.uavAcceleration.Y = float.Parse(buf[4], NumberStyles.Float, new CultureInfo("en-US"));
				param.uavAcceleration.Z = float.Parse(buf[5], NumberStyles.Float, new CultureInfo("en-US"));
				p.Uavacceleration();
				param.uavRateTurn.X = float.Parse(buf[6], NumberStyles.Float, new CultureInfo("en-US"));
				param.uavRateTurn.Y = float.Parse(buf[7], NumberStyles.Float, new CultureInfo("en-US"));
				param.uavRateTurn.Z = float.Parse(buf[8], NumberStyles.Float, new CultureInfo("en-US"));
				p.Uavrateturn();
				// Fields 9 to 13 are not read here. Field 14 is in seconds and is stored as whole
				// milliseconds, for example "12.3456" becomes 12345.6, which Convert.ToInt32
				// rounds to 12346.
				param.missionTime.Timef = Convert.ToInt32(float.Parse(buf[14], NumberStyles.Float, new CultureInfo("en-US")) * 1000f);
				p.Missiontime();
				param.uavPosition.Latitude = (double.Parse(buf[15], NumberStyles.Float, new CultureInfo("en-US")) * Math.PI / 180);
				param.uavPosition.Longitude = (double.Parse(buf[16], NumberStyles.Float, new CultureInfo("en-US")) * Math.PI / 180);
				param.uavPosition.Press_Altitude = float.Parse(buf[17], NumberStyles.Float, new CultureInfo("en-US"));
				// The same field 17 fills both the pressure altitude and the altitude.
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

			}catch(Exception ex){
				// Only the exception message is logged. The exception is not rethrown, so the
				// caller cannot tell that the record was only partly applied.
				log.Error("Error at parsing FG data: "+ex.Message);
			}
		}

	}
}
