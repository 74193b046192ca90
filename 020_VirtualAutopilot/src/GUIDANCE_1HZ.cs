/*
 * Parses an incoming guidance packet and tracks which waypoint the autopilot is currently flying
 * to. Create reads two id bytes, four floats at offsets 4, 8, 12 and 16, and a waypoint index at
 * byte 36, so the buffer must hold at least 37 bytes. When that index differs from the last one
 * seen, the previous waypoint is removed from the shared VAS waypoint array and the VAS current
 * waypoint id is updated. In automatic mode a current-waypoint notification is then published.
 * Index 99 is handled as having no waypoint.
 */
using System;
using VirtualAutopilotInterface;

namespace VirtualAutopilot
{
    class GUIDANCE_1HZ
    {
        public float id1;
        public float id2;
        private int head = 0;
        private float distance = 0.0f;
        private float bearing = 0.0f;
        private float leg_inclination = 0.0f;
        private float commanded_airspeed = 0.0f;

        /// <summary>
        /// -1 means no waypoint index has been seen yet. The first packet then counts as a change
        /// and removes nothing.
        /// </summary>
        private int wp_index_old =-1;
        private int wp_index = 0;

        public GUIDANCE_1HZ()
        { 
        
        }

        public void Create(byte[] buffer)
        {
            bool WPhasChanged = false;
            GlobalArea_AP04 gla_ap04 = GlobalArea_AP04.getInstance();

            // Each id byte is widened into a float field.
            id1 = buffer[0];
            id2 = buffer[1];
            // BitConverter reads each float in the machine's byte order.
            distance = BitConverter.ToSingle(buffer, 4);

            bearing = BitConverter.ToSingle(buffer, 8);
            leg_inclination = BitConverter.ToSingle(buffer, 12);
            commanded_airspeed = BitConverter.ToSingle(buffer, 16);
            wp_index = buffer[36];
            
            if (!(wp_index_old == wp_index))
            {
                WPhasChanged = true;
                // Only a real earlier index maps to a VAS waypoint that can be removed.
                if (wp_index_old != -1)
                {
                    USAL.id_wp old_id_wp = gla_ap04.listap.get_id_VAS(wp_index_old);
                    GlobalArea_VAS.getInstance().vasArray.Remove_wp(old_id_wp);
                }
                wp_index_old = wp_index;
                // By this point wp_index_old already equals wp_index, so this triggers whenever
                // the new index is 99. Resetting to -1 means the next real index removes nothing.
                // Example: indices 3, 99, 3. At 99, waypoint 3 is removed. At the next 3, the
                // index counts as changed but nothing is removed.
                if (wp_index == 99 && (wp_index_old != -1))
                {
                    wp_index_old = -1;
                }
            }
            else
            {
                //No change
            }
            if (wp_index == 99)
            {
                //no waypoint index
            }else{
            // Converts the autopilot index into the VAS waypoint id through the AP04 list.
            GlobalArea_VAS.getInstance().currentinfoWP.wp_id = gla_ap04.listap.get_id_VAS(wp_index);
            }

            //Only publish if the automatic mode is selected and when a new currentWaypoint is available.
            if (GlobalArea_AP04.getInstance().ap04state.currentAPmode == AP04StateType.AUTOMATIC && WPhasChanged)
            {
                // Runs only when the index changed in this packet. With the reset above, every
                // packet carrying index 99 also counts as changed.
                Publisher.getInstance().CurrentWaypoint();
            }
                
        }
    }
}
