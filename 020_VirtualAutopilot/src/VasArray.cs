/*
 * Keeps a window of three waypoint slots mirrored to the autopilot and the console. Add_wp fills
 * the first empty slot with a copy of the next waypoint from QueueAdministrator and sends it on.
 * Remove_wp and Discard_wp empty the slot holding an id, tell the autopilot and console, and call
 * Add_wp to refill; Remove_wp also passes the id to WPAdministrator.DiscardWp. WP_count and IsFull
 * track occupancy, and Clear_All resets them.
 */
using System;
using System.Collections.Generic;

namespace VirtualAutopilot
{
    class VasArray
    {
        
        /// <summary>
        /// A null slot is free, and a slot's index is the position given to the console.
        /// </summary>
        private USAL.Waypoint[] Queue;
        private QueueAdministrator QueueAdmin = new QueueAdministrator();
        private WPAdministrator wpadmin = new WPAdministrator();

        public bool IsFull;

        private int WP_count=0;

        public VasArray()
        {
            Queue = new USAL.Waypoint[3];
            IsFull = false;
            WP_count = 0;

            for (int ls = 0; ls < Queue.Length; ls++)
            {
                Queue[ls] = null;
            }
        }

        /// <summary>
        /// Copies the five fields into a new Waypoint, so the slot does not hold the object
        /// returned by QueueAdmin.
        /// </summary>
        private void CloneWP(USAL.Waypoint inwp, out USAL.Waypoint outwp)
        {
            outwp = new USAL.Waypoint();
            outwp.altitude = inwp.altitude;
            outwp.id = inwp.id ;
            outwp.latitude = inwp.latitude;
            outwp.longitude = inwp.longitude;
            outwp.speed = inwp.speed;
        }

        public void Add_wp()
        {
            
            int ls = Ask_first_empty();

            // With no free slot it returns before asking QueueAdmin for a waypoint.
            if (ls == -1) return;
            
            USAL.Waypoint wp=QueueAdmin.GetValidWp();

            if (wp != null)
            {
                
                USAL.Waypoint wp1 = new USAL.Waypoint();

                CloneWP(wp, out wp1);
               
                Queue[ls] = wp1;

                // The autopilot receives the waypoint before the console shows it at the slot
                // index.
                GlobalArea_VAS.getInstance().autopilot.SendWP(wp1);
                GlobalArea_VAS.getInstance().VasConsole.VasQueue_Add_waypoint(wp1, ls);

                WP_count++;
                // IsFull is true only when all three slots are filled.
                if (WP_count == 3) IsFull = true;
                else IsFull = false; ;
                
            }

           
        }

        public void Remove_wp(USAL.id_wp id)
        {
            //Search WP pos in queue
            int i = SearchWPPosition_ByID(id);
             
            if (i != -1) //id in queue
            {
                Queue[i] = null;
                WP_count--;

                //Allow queue insertion
                IsFull = false;

                GlobalArea_VAS.getInstance().autopilot.RemoveWP(id);
                GlobalArea_VAS.getInstance().VasConsole.VasQueue_Erase_waypoint(i);

                wpadmin.DiscardWp(id);
            }
        
            // Refilling runs even when the id was not found, so any call may load a waypoint if a
            // slot is free.
            Add_wp();
        }

        public void Discard_wp(USAL.id_wp id)
        {

            //Search WP pos in queue
            int i = SearchWPPosition_ByID(id);

            if (i != -1) //id in queue
            {
                Queue[i] = null;
                WP_count--;

                //Allow queue insertion
                IsFull = false;

                GlobalArea_VAS.getInstance().autopilot.RemoveWP(id);
                GlobalArea_VAS.getInstance().VasConsole.VasQueue_Erase_waypoint(i);
            }

            Add_wp();
        }

        /// <summary>
        /// Returns the first slot whose id Equals the given one, or -1.
        /// </summary>
        private int SearchWPPosition_ByID(USAL.id_wp id)
        {

            bool find = false;
            bool fim = false;
            int i = 0;

            //Search WP pos in queue
            while ((!find ) && (!fim))
            {
                if ((Queue[i]!=null )&&( Queue[i].id.Equals(id)) )
                    find = true;
                else
                    i++;

                if (i == Queue.Length) fim = true;
            }

            if (find) return i; else return -1;

        }
        

        /// <summary>
        /// Returns the first null slot or -1; e.g. [wp, null, wp] gives 1, and three filled slots
        /// give -1.
        /// </summary>
        public int Ask_first_empty()
        {
            bool find = false;
            bool fim = false; ;
            int i = 0;

            while ((!find) && (!fim))
            {
                if (Queue[i] == null) find = true; else i++;
                if (i == Queue.Length) fim = true;
            }

            if (find) return i; else return -1;
        }

        /// <summary>
        /// Unlike Remove_wp, it neither calls DiscardWp nor refills the slots.
        /// </summary>
        public void Clear_All()
        {

            IsFull = false;
            WP_count = 0;
            
            for (int ls = 0; ls < Queue.Length; ls++)
            {
                if (Queue[ls] != null)
                {
                    GlobalArea_VAS.getInstance().autopilot.RemoveWP(Queue[ls].id);
                    GlobalArea_VAS.getInstance().VasConsole.VasQueue_Erase_waypoint(ls);
                    Queue[ls] = null;
                }
            }
        }

    }
}
