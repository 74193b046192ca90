/*
 * Holds the aircraft's current flight state (angles, position, acceleration, speeds, turn rate,
 * wind estimate and mission time) as public fields; the constructor gives each one a new object,
 * so none starts null.
 */
using VirtualAutopilotInterface;
using System.Timers;

namespace VirtualAutopilotLite
{
    public class Parameters
    {
        #region Attributes
        public USAL.Angles uavAngles;
        /// <summary>
        /// The FlightGear class reads this latitude and longitude in radians.
        /// </summary>
        public USAL.Position uavPosition;
        public USAL.Acceleration uavAcceleration;
        /// <summary>
        /// Supplies the true and indicated speeds that the FlightGear class reads.
        /// </summary>
        public USAL.Speed airSpeed;
        public USAL.Speed newAirSpeed;
        public USAL.RateTurn uavRateTurn;
        public USAL.VectorSpeed uavSpeed;
        public WindEstimated windEstimated;
        public USAL.Time missionTime;

        #endregion

        #region Constructor
        public Parameters()
        {
            this.uavAngles = new USAL.Angles();
            this.uavPosition = new USAL.Position();
            this.uavAcceleration = new USAL.Acceleration();
            this.airSpeed = new USAL.Speed();
            this.newAirSpeed = new USAL.Speed();
            this.uavSpeed = new USAL.VectorSpeed();
            this.uavRateTurn = new USAL.RateTurn();
            this.windEstimated = new WindEstimated();
            this.missionTime = new USAL.Time();

        }
        #endregion
    }
}
