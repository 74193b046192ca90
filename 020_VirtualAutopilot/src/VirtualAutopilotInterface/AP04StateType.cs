/*
 * AP04 modes; ChangeState requests MANUAL_HOT unless currentAPmode is already MANUAL or
 * MANUAL_HOT.
 */
using System;

namespace VirtualAutopilotInterface
{
    [Serializable]
    public enum AP04StateType
    {
        
            MANUAL,

            DIRECTED,

            AUTOMATIC,

            LAND,
            
            TAKEOFF,

            MANUAL_HOT,

            SAFE,

            Reserved,

            AUTO_CLASSIC_AP
        
    }
}
