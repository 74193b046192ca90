/*
 * Defines the serializable data types that describe a virtual autopilot's state and its control
 * surfaces: a state enumeration, parameter holders attached to a state, servo deflection and
 * trimmer values, and an estimated wind vector. VasStates pairs one VasStateType with an optional
 * StateParameters object. HoldParameters is the only subclass shown, so a state that carries
 * parameters holds them through the base-class reference. Every class is marked Serializable, so
 * the runtime's formatter includes all of its fields, private ones too. None of the types checks
 * or converts the values it stores.
 */
using System;

namespace VirtualAutopilotInterface
{
    /// <summary>
    /// Members without an initializer are numbered from zero in order, so STOP is 0, MANUAL is 20,
    /// OUT_OF_RANGE is 21 and Ali is 34. Every later member is an explicit alias that shares one of
    /// those values. As a result, Enum.Parse of any alias gives the same value, a switch cannot
    /// list two aliases of one value as separate cases, and ToString on a shared value may return
    /// any of its names.
    /// </summary>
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
        MANUAL,

        // States no name above stands for, as the callers spell them (added at the end, so the
        // values above keep their numbers).
        OUT_OF_RANGE,       // 020 VAS_States_Manager: passes every transition check
        CLIMB,              // 020 AP04States: phases of the onboard autopilot's AUTOMATIC mode
        DESCENT,
        CRUISE,
        RV,                 // 020 AP04States: targets of its MANUAL mode
        BOR,
        AUTOPILOT_LOCKED,   // 020 Rover
        Ok,                 // 007 CompactVAS: running
        brake_landed,       // 009 LandingControl
        combat_auto,
        Ele,                // 009 JoystickManagment: the joystick's modes
        SemSen,
        Awa,
        Ali,

        // Other spellings of the states above, one value each.
        OFFLINE = STOP, STOPPED = STOP, Stop = STOP, firmware_disconnect = STOP,
        CONFIGURE_AND_CHECK = CONFIGURE_CHECK, CONFIGUREANDCHECK = CONFIGURE_CHECK, Configure_Check = CONFIGURE_CHECK,
        CHECK = CONFIGURE_CHECK, BOOT = CONFIGURE_CHECK,
        PARKING_CHECK = PARKING, Parking_Check = PARKING, INITENG = PARKING,
        AUTOTAXI = AUTO_TAXI, Auto_Taxi = AUTO_TAXI, TAXI = AUTO_TAXI, RDY2TXI = AUTO_TAXI,
        MANUALTAXI = MANUAL_TAXI, Manual_Taxi = MANUAL_TAXI,
        AUTO_TAKEOFF = AUTO_TAKE_OFF, AUTOTAKEOFF = AUTO_TAKE_OFF, Auto_Take_Off = AUTO_TAKE_OFF, TAKEOFF = AUTO_TAKE_OFF,
        TAKE_OFF = AUTO_TAKE_OFF, take_off = AUTO_TAKE_OFF,
        MANUAL_TAKEOFF = MANUAL_TAKE_OFF, MANUALTAKEOFF = MANUAL_TAKE_OFF, Manual_Take_Off = MANUAL_TAKE_OFF,
        brake_take_off = TAKE_OFF_ABORT,
        WAYPOINT_NAV = WAYPOINT_NAVIGATION, WAYPOINT = WAYPOINT_NAVIGATION, Waypoint_Navigation = WAYPOINT_NAVIGATION,
        waypoint_navigation = WAYPOINT_NAVIGATION,
        MANUAL_NAV = MANUAL_NAVIGATION, MANUALNAV = MANUAL_NAVIGATION, Manual_Navitagion = MANUAL_NAVIGATION,
        combat_manual = MANUAL_NAVIGATION,
        Directed = DIRECTED, HEADING = DIRECTED, combat_directed = DIRECTED,
        HOLD_AT = HOLD, Hold_At = HOLD,
        LAND_PATTERN = APPROACH, LANDPATTERN = APPROACH, Land_Pattern = APPROACH, land_aproach = APPROACH,
        AUTOLAND = AUTO_LAND, Auto_Land = AUTO_LAND, LAND = AUTO_LAND, land_auto = AUTO_LAND,
        MANUALLAND = MANUAL_LAND, Manual_Land = MANUAL_LAND, land_manual = MANUAL_LAND,
        LANDABORT = LAND_ABORT, Land_Abort = LAND_ABORT, land_abort = LAND_ABORT, brake_land_aproach = LAND_ABORT,
        SAFEHOLD = SAFE_HOLD, Safe_Hold = SAFE_HOLD,
        SAFERETURN = SAFE_RETURN, Safe_Return = SAFE_RETURN, RTB = SAFE_RETURN,
        SAFELAND = SAFE_LAND, Safe_Land = SAFE_LAND,
        SAFEREACTION = SAFE_REACTION, Safe_Reaction = SAFE_REACTION, SAFE = SAFE_REACTION,
        Man = MANUAL, manual = MANUAL, Manual = MANUAL,

        // 022 VAS_States_Manager holds 020's transition checks state for state under these names.
        ConfigureStep = STOP, Parking = PARKING, PreTakeOff = AUTO_TAXI,
        Waiting_Take_Off = MANUAL_TAXI, TakeOff = AUTO_TAKE_OFF, TakingOff = MANUAL_TAKE_OFF,
        Orbit = WAYPOINT_NAVIGATION, WaitingToLand_CanStart = MANUAL_NAVIGATION, Holding = DIRECTED,
        Waiting_To_Land = HOLD, LeaningToLand = APPROACH, Landing = AUTO_LAND, Landed = MANUAL_LAND,
        ManualNavigation = LAND_ABORT, LinedUp = SAFE_HOLD, TrafficLinedUp = SAFE_RETURN,
        /// <summary>
        /// A member appended after SafeReaction without an initializer would take the value 22,
        /// which CLIMB already has.
        /// </summary>
        WaitingToLand_Reversal = SAFE_LAND, Traffic = SAFE_REACTION, SafeReaction = OUT_OF_RANGE
    }

    /// <summary>
    /// Empty base type, so VasStates can refer to any parameter set through one field; it carries
    /// no data of its own.
    /// </summary>
    [Serializable()]
    public class StateParameters
    {
    }

    [Serializable()]
    public class HoldParameters : StateParameters
    {
        /// <summary>
        /// Private and set only by the constructor; no member here reads them, so they leave the
        /// object only through serialization.
        /// </summary>
        double timeWidth;
        double timeHeigth;

        /// <summary>
        /// Stores width and height under matching names, with no range or sign check.
        /// </summary>
        public HoldParameters(double timeWidth, double timeHeigth)
        {
            this.timeHeigth = timeHeigth;
            this.timeWidth = timeWidth;
        }
    }

    [Serializable()]
    public class GetDeflecSurfCont
    {
        /// <summary>
        /// Int16 limits each value to the range -32768 through 32767, while SetDeflecSurfCont
        /// carries Int32 for the same surfaces.
        /// </summary>
        public Int16 AileronServoDeflec;
        public Int16 ElevatorServoDeflec;
        public Int16 RuderServoDeflec;
        public Int16 ThrottleServoDeflec;

        /// <summary>
        /// Leaves all four deflections at 0.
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

    [Serializable()]
    public class SetDeflecSurfCont
    {
        /// <summary>
        /// Int32 commands; nothing here clamps them to a servo's range.
        /// </summary>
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
        /// <summary>
        /// Only the aileron and elevator have trimmers here; the rudder and throttle have none.
        /// </summary>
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

        /// <summary>
        /// Joins the three components with single spaces in North, East, Down order, each formatted
        /// by float.ToString under the current culture: North 1.5, East -2, Down 0 gives "1.5 -2
        /// 0", or "1,5 -2 0" where the decimal separator is a comma.
        /// </summary>
        public string getwindEstimated()
        {
            return this.North + " " + this.East + " " + this.Down;
        }

    }

    [Serializable()]
    public class VasStates
    {
        /// <summary>
        /// Public and settable directly; GetVasStateType below returns it unchanged.
        /// </summary>
        public VasStateType vasStateType;
        public StateParameters stateParameters;

        /// <summary>
        /// Leaves vasStateType at 0, which is STOP and all of its aliases, and leaves
        /// stateParameters null.
        /// </summary>
        public VasStates()
        {
        }

        /// <summary>
        /// Chains to the two-argument constructor with null, so a state built this way has no
        /// parameters.
        /// </summary>
        public VasStates(VasStateType vasStateType) : this(vasStateType, null)
        {
        }
        /// <summary>
        /// Stores the reference it is given, without copying, and accepts null.
        /// </summary>
        public VasStates(VasStateType vasStateType, StateParameters stateParameters)
        {
            this.stateParameters = stateParameters;
            this.vasStateType = vasStateType;
        }

        public VasStateType GetVasStateType()
        {
            return vasStateType;
        }

    }

}
