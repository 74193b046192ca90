/*
 * Decodes a telemetry datagram from FlightGear into the shared Parameters object and publishes
 * each group. Create reads 21 consecutive 4-byte floats, 84 bytes in all, in a fixed order:
 * angles, acceleration, turn rates, mission time, position, ground speed, air speed and wind.
 * After each group is stored, the matching Publisher method announces it.
 */
using VirtualAutopilotInterface;
using System;
using USAL;
using System.Reflection;
using System.Net.Sockets;
using log4net;

namespace VirtualAutopilotLite.FlightGear {
    public class FGParametersBin{

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Taken from GlobalArea_VAS when this object is created, so GlobalArea_VAS must be
        /// initialised first.
        /// </summary>
        private Parameters param = GlobalArea_VAS.getInstance().parameters;
        private Publisher p = Publisher.getInstance();
		
        //Method that update vas parameters with UDP packet received from FG.
        public FGParametersBin(){}
		
        public void Create(byte[] buf){
            int i = 0;
            try{
                // Each field arrives in the opposite byte order to what BitConverter reads on a
                // little-endian host, so its 4 bytes are reversed in place first. This changes the
                // caller's buffer, so a second Create on the same array would read different
                // values.
                Array.Reverse(buf, i, 4);
                // Angles are converted from degrees to radians: 180 becomes about 3.1416.
                param.uavAngles.Roll = (float)((BitConverter.ToSingle(buf, i) * Math.PI) / 180);
                i = i + 4;

                Array.Reverse(buf, i, 4);
                param.uavAngles.Pitch = (float)((BitConverter.ToSingle(buf, i) * Math.PI) / 180);
                i = i + 4;

                Array.Reverse(buf, i, 4);
                param.uavAngles.Yaw = (float)((BitConverter.ToSingle(buf, i) * Math.PI) / 180);
                i = i + 4;
                p.Uavangles();

                Array.Reverse(buf, i, 4);
                // Linear quantities are multiplied by 0.3048 before storage.
                param.uavAcceleration.X = (float)(BitConverter.ToSingle(buf, i) * 0.3048);
                i = i + 4;

                Array.Reverse(buf, i, 4);
                param.uavAcceleration.Y = (float)(BitConverter.ToSingle(buf, i) * 0.3048);
                i = i + 4;

                Array.Reverse(buf, i, 4);
                param.uavAcceleration.Z = (float)(BitConverter.ToSingle(buf, i) * 0.3048);
                i = i + 4;
                p.Uavacceleration();

                Array.Reverse(buf, i, 4);
                param.uavRateTurn.X = (float)((BitConverter.ToSingle(buf, i) * Math.PI) / 180);
                i = i + 4;

                Array.Reverse(buf, i, 4);
                param.uavRateTurn.Y = (float)((BitConverter.ToSingle(buf, i) * Math.PI) / 180);
                i = i + 4;

                Array.Reverse(buf, i, 4);
                param.uavRateTurn.Z = (float)((BitConverter.ToSingle(buf, i) * Math.PI) / 180);
                i = i + 4;
                p.Uavrateturn();

                Array.Reverse(buf, i, 4);
                // Mission time is multiplied by 1000, so 1.5 is stored as 1500.
                param.missionTime.Timef= BitConverter.ToSingle(buf, i)*1000;
                i = i + 4;
                p.Missiontime();

                Array.Reverse(buf, i, 4);
                param.uavPosition.Latitude = (double)((BitConverter.ToSingle(buf, i)* Math.PI) / 180);
                i = i + 4;

                Array.Reverse(buf, i, 4);
                param.uavPosition.Longitude = (double)((BitConverter.ToSingle(buf, i)*Math.PI)/180);
                i = i + 4;

                Array.Reverse(buf, i, 4);
                // Press_Altitude keeps the raw value while Altitude stores it multiplied by
                // 0.3048, so 1000 gives 304.8.
                param.uavPosition.Press_Altitude = BitConverter.ToSingle(buf, i) ;
                param.uavPosition.Altitude = (float)(BitConverter.ToSingle(buf, i) * 0.3048);
                i = i + 4;
                p.Uavposition();

                Array.Reverse(buf, i, 4);
                param.uavSpeed.North = (float)(BitConverter.ToSingle(buf, i) * 0.3048);
                i = i + 4;

                Array.Reverse(buf, i, 4);
                param.uavSpeed.East = (float)(BitConverter.ToSingle(buf, i) * 0.3048);
                i = i + 4;

                Array.Reverse(buf, i, 4);
                param.uavSpeed.Down = (float)(BitConverter.ToSingle(buf, i) * 0.3048);
                i = i + 4;
                p.Uavspeed();

                Array.Reverse(buf, i, 4);
                // Air speeds use a factor of 0.5144.
                param.airSpeed.Ind_speed = (float)(BitConverter.ToSingle(buf, i) * 0.5144);
                i = i + 4;

                Array.Reverse(buf, i, 4);
                param.airSpeed.True_speed = (float)(BitConverter.ToSingle(buf, i) * 0.5144);
                i = i + 4;
                p.Airspeed();

                Array.Reverse(buf, i, 4);
                param.windEstimated.North = (float)(BitConverter.ToSingle(buf, i) * 0.3048);
                i = i + 4;

                Array.Reverse(buf, i, 4);
                param.windEstimated.East = (float)(BitConverter.ToSingle(buf, i) * 0.3048);
                i = i + 4;

                Array.Reverse(buf, i, 4);
                param.windEstimated.Down = (float)(BitConverter.ToSingle(buf, i) * 0.3048);
                i = i + 4;
                p.Windestimated();
            }
            catch (Exception e){
                // A buffer shorter than 84 bytes makes Array.Reverse throw partway through. The
                // groups already parsed stay stored and published, and the rest keep their
                // previous values.
                log.Error("Error at parsing FG data: "+e.Message);
            }
        }
    }
}
