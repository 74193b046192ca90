using System;

namespace VirtualAutopilotInterface
{
    public enum VasStateType
    {
        STOP,
        CONFIGURE_CHECK,
        PARKING,
        AUTO_TAXI,
        MANUAL_TAXI,
        AUTO_TAKE_OFF,
        MANUAL_TAKE_OFF,
        TAKE_OFF_ABORT,
        WAYPOINT_NAVIGATION,
        MANUAL_NAVIGATION,
        DIRECTED,
        HOLD,
        APPROACH,
        AUTO_LAND,
        MANUAL_LAND,
        LAND_ABORT,
        SAFE_HOLD,
        SAFE_RETURN,
        SAFE_LAND,
        SAFE_REACTION,
        MANUAL
    }

    [Serializable()]
    public class StateParameters
    {
    }

    [Serializable()]
    public class HoldParameters : StateParameters
    {
        /// <summary>
        /// Private with no accessor, so these values are only reachable through serialization.
        /// </summary>
        double timeWidth;
        double timeHeigth;

        public HoldParameters(double timeWidth, double timeHeigth)
        {
            this.timeHeigth = timeHeigth;
            this.timeWidth = timeWidth;
        }
    }

    [Serializable()]
    public class GetDeflecSurfCont
    {
        public Int16 AileronServoDeflec;
        public Int16 ElevatorServoDeflec;
        public Int16 RuderServoDeflec;
        public Int16 ThrottleServoDeflec;

        /// <summary>
        /// A parameterless constructor is kept on each contract so serializers that require one can
        /// create instances.
        /// </summary>
        public GetDeflecSurfCont()
        {

        }
        public GetDeflecSurfCont(Int16 AileronServoDeflec, Int16 ElevatorServoDeflec, Int16 RuderServoDeflec, Int16 ThrottleServoDeflec)
        {
            this.AileronServoDeflec = AileronServoDeflec;
            this.ElevatorServoDeflec = ElevatorServoDeflec;
            this.RuderServoDeflec = RuderServoDeflec;
            this.ThrottleServoDeflec = ThrottleServoDeflec;
        }
    }

    /// <summary>
    /// Commanded deflections use Int32 while the read-back in GetDeflecSurfCont uses Int16, so a
    /// commanded value outside -32768..32767 cannot appear unchanged in the read-back.
    /// </summary>
    [Serializable()]
    public class SetDeflecSurfCont
    {
        public Int32 AileronServoDeflec;
        public Int32 ElevatorServoDeflec;
        public Int32 RuderServoDeflec;
        public Int32 ThrottleServoDeflec;

        public SetDeflecSurfCont()
        {
        }

        public SetDeflecSurfCont(Int32 AileronServoDeflec, Int32 ElevatorServoDeflec, Int32 RuderServoDeflec, Int32 ThrottleServoDeflec)
        {
            this.AileronServoDeflec = AileronServoDeflec;
            this.ElevatorServoDeflec = ElevatorServoDeflec;
            this.RuderServoDeflec = RuderServoDeflec;
            this.ThrottleServoDeflec = ThrottleServoDeflec;
        }
    }

    [Serializable()]
    public class SetTrimmerSurfCont
    {
        public Int16 AileronServoTrimmer;
        public Int16 ElevatorServoTrimmer;

        public SetTrimmerSurfCont()
        {
        }

        public SetTrimmerSurfCont(Int16 AileronServoTrimmer, Int16 ElevatorServoTrimmer)
        {
            this.AileronServoTrimmer = AileronServoTrimmer;
            this.ElevatorServoTrimmer = ElevatorServoTrimmer;
        }
    }

    [Serializable()]
    public class WindEstimated
    {
        public float North;
        public float East;
        public float Down;

        public WindEstimated()
        {
        }

        public WindEstimated(float North, float East, float Down)
        {
            this.North = North;
            this.East = East;
            this.Down = Down;
        }

        public string getwindEstimated()
        {
            // Floats format with the current culture, so a decimal comma can appear, e.g. "1,5 -2
            // 0" instead of "1.5 -2 0".
            return this.North + " " + this.East + " " + this.Down;
        }

    }

    [Serializable()]
    public class VasStates
    {
        /// <summary>
        /// Stored as the enum's integer value, so reordering or inserting members of VasStateType
        /// changes the meaning of already serialized or exchanged states; add new members only at
        /// the end.
        /// </summary>
        public Int32 vasStateType;
        public StateParameters stateParameters;

        public VasStates()
        {
        }
        /// <summary>
        /// stateParameters may be null; the reference is kept as given, and its subclass must also
        /// be marked Serializable for the whole state to serialize.
        /// </summary>
        public VasStates(VasStateType vasStateType, StateParameters stateParameters)
        {
            this.stateParameters = stateParameters;
            this.vasStateType = (Int32)vasStateType;
        }

        public VasStateType GetVasStateType()
        {
            // Any integer is accepted by the cast; a value outside the enum comes back as an
            // unnamed VasStateType rather than failing.
            return (VasStateType)vasStateType;
        }

    }

}
