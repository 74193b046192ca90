using System;
using USAL;


namespace VirtualAutopilotLite
{
    internal class WPAdministrator
    {
       
        //Empty constructor-> all initiated
        public WPAdministrator() { }
        /// <summary>
        /// Checks if a Waypoint already exists in the Autopilot System List. Returns true in this case.
        /// </summary>
        public bool CheckifRepeated(Waypoint wp)
        {
            GlobalArea_VAS g = GlobalArea_VAS.getInstance();
            // Empty leg and stage route to fmwarray, and anything else goes to fpmqueue. AddWP and
            // DiscardWp use the same rule, and a null leg or stage counts as non-empty.
            if (wp.id.id_leg == "" && wp.id.id_stage == "")
            {
                if (g.fmwarray.searchByID(wp.id) == -1)
                    return false;
                else
                    return true;
            }
            else
            {

                if (g.fpmqueue.searchByID(wp.id) == -1)
                    return false;
                else
                    return true;
            }

        }

        /// <summary>
        /// Adds a waypoint and if needed, a leg to the system queue.
        /// </summary>
        public void AddWP(Waypoint wp)
        {

            GlobalArea_VAS g = GlobalArea_VAS.getInstance();       
            
            if (wp.id.id_leg == "" && wp.id.id_stage == "")
            {
                // The index is the first two bytes of id_ref, which are the low 16 bits on a
                // little-endian host: 70000 would map to 4464.
                byte[] b = BitConverter.GetBytes(wp.id.id_ref);
                UInt16 i = BitConverter.ToUInt16(b, 0);
                g.fmwarray.Add_Waypoint_AT(wp, i);
            }
            else
            {             
                //COMPROVAMOS QUE SI ES WP RESERVED NO SE ENCOLE 
                if (!(wp.id.id_leg == g.ID_reserved.id_leg && wp.id.id_stage == g.ID_reserved.id_stage))
                {
                    // Cancels the pending flight-plan clear, but only while its window is still
                    // open.
                    if (g.CFPlanAdmin.TimerActive)//da tiempo de añadir nuevos ones for 10 seconds only
                        g.CFPlanAdmin.StillClearFP = false;
                    g.fpmqueue.Add(wp);
                }
            }
            // Runs for every waypoint, including the reserved one that is not queued.
            g.vasArray.Add_wp();
        }
     
        

        /// <summary>
        /// Clear all Waypoint List to empty.
        /// </summary>
        public void ClearWPs(int flag)
        {
            
            GlobalArea_VAS g = GlobalArea_VAS.getInstance();     
            g.fpmqueue.ClearAll();
            g.vasArray.Clear_All();
            g.autopilot.ClearAllWP();
            return;
        }
        /// <summary>
        /// Discards a Waypoint from Autopilot Waypoint List.
        /// </summary>
        public void DiscardWp(id_wp wpid)
        {
            GlobalArea_VAS g = GlobalArea_VAS.getInstance();
            if (wpid.id_leg == "" && wpid.id_stage == "")
            {
            
                g.fmwarray.RemoveByID(wpid);

            }
            else
            {

                // An id that is not found is a no-op, since searchByID returns -1 and DeleteAt
                // ignores it.
                g.fpmqueue.RemoveByID(wpid);
               
            }

            g.vasArray.Discard_wp(wpid);
            return;
        }


    }
}
