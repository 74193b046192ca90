using System;

namespace VirtualAutopilot.Paparazzi
{
    [Serializable]
    public enum PpzStateType
    {

        CONFIGURE_CHECK, // Ground    -> Ground

        PARKING_CHECK,   // Ground    -> Ground

        TAXI,		     // Ground    -> Ground

        TAKEOFF,	     // Transition(Ground-> Flying) 
                            
        WAYPOINT_NAV,    // Flying    -> Flying 

        HOLD_AT,	     // Flying    -> Flying
        
        LAND_PATTERN,
        
        LAND_ABORT,      // Flying -> Flying or Transition()

        LAND,		     // Transition(Flying-> Ground)
        
        NULL
    }
}
