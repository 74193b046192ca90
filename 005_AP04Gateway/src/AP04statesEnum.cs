namespace AP04_Gateway
{
     /// <summary>
     /// Enum values count up from 0 in declaration order, so reordering or inserting members
     /// changes the numbers sent or compared elsewhere.
     /// </summary>
     public enum AP04statesEnum
        {
        /// <summary>
        /// 0 = MANUAL, the pilot has full control of the plane.
        /// </summary>
	    MANUAL,

        /// <summary>
        /// 1 = MANUAL_HOT, the pilot is controlling the plane, but dead reckoning and registering depends on this one.
        /// </summary>
	    MANUAL_HOT,

        /// <summary>
        /// 2 = TAKE_OFF, the autopilot is in takeoff mode. 
        /// </summary>
	    TAKE_OFF,

        /// <summary>
        /// 3 = AUTO, the autopilot is in automatic mode. Doesn't require autopilot function but is default auto mode in the future.
        /// </summary>
	    AUTO,

        /// <summary>
        /// 4 = DIRECTED, the autopilot is handled by target latitude and longitude values or following TMA.
        /// </summary>
	    DIRECTED,

        /// <summary>
        /// 5 = LAND, the autopilot is in landing mode.
        /// </summary>
        LAND,

        /// <summary>
        /// 6 = SAFE autopilot mode.
        /// </summary>
        SAFE,

        /// <summary>
        /// 7 = HOLD autopilot mode.
        /// </summary>
        HOLD,

        /// <summary>
        /// 8 = ON_GROUND, the aircraft stands on the ground.
        /// </summary>
        ON_GROUND
        }
  }
