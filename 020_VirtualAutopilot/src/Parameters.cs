/*
 * Gathers the UAV's attitude, position, acceleration, air speeds, turn rate, velocity, estimated
 * wind and mission time in one object. The constructor creates every field, so a new instance has
 * no null member. Telemetry5Hz writes position, velocity, air speed and mission time into the
 * shared instance it reads from GlobalArea_VAS.
 */
namespace VirtualAutopilot
{
    public class Parameters
    {
        public USAL.Angles uavAngles;
        public USAL.Position uavPosition;
        public USAL.Acceleration uavAcceleration;
        public USAL.Speed airSpeed;
        public USAL.Speed newAirSpeed;
        public USAL.RateTurn uavRateTurn;
        public USAL.VectorSpeed uavSpeed;
        public VirtualAutopilotInterface.WindEstimated windEstimated;
        public USAL.Time missionTime;

        public Parameters()
        {
            uavAngles = new USAL.Angles();
            uavPosition = new USAL.Position();
            uavAcceleration = new USAL.Acceleration();
            airSpeed = new USAL.Speed();
            newAirSpeed = new USAL.Speed();
            uavSpeed = new USAL.VectorSpeed();
            uavRateTurn = new USAL.RateTurn();
            windEstimated = new VirtualAutopilotInterface.WindEstimated();
            missionTime = new USAL.Time();
        }
    }
}
