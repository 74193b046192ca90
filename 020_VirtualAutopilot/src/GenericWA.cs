using System;
using System.Collections.Generic;
using System.Collections;
using USAL;

namespace VirtualAutopilot
{
    /// <summary>
    /// This is the FlightPlanManager. This class keeps data on the backup WPs when the UAV receives
    /// a flight plan or a new WP with the UseAsBackup field in the WP_Package. It also keeps the current state of the flight plan in
    /// order to update the current WP id when the UAV is flying the Fp and to know where the Fp finishes.
    /// </summary>
    /// 
    public class GenericWA
    {
        /// <summary>
        /// Eight fixed slots indexed by waypoint id_ref. The Synchronized wrapper guards single
        /// calls, not sequences such as RemoveAt then Insert.
        /// </summary>
        public ArrayList Queue = ArrayList.Synchronized(new ArrayList());
        private int current_wp = 0;
        private int CountWP = 0;
        private bool stateFP = false;
        /// <summary>
        /// The constructor fills every slot with null so indexes 0–7 exist from the start.
        /// </summary>
        int WPReservedListCount = 8; //cannot be higher than 15 because this wpid is only of 4 bits


        

        //Constructor
        public GenericWA()
        {
            for (int i= 0;i <WPReservedListCount; i++)
            {
                Queue.Add(null);
            }
        }

        private void CloneWP(Waypoint inwp, out Waypoint outwp)
        {
            outwp = new Waypoint();
            outwp.altitude = inwp.altitude;
            outwp.id = inwp.id;
            outwp.latitude = inwp.latitude;
            outwp.longitude = inwp.longitude;
            outwp.speed = inwp.speed;
        }
        

        public void Add_Waypoint(Waypoint new_WP)
        {
            Waypoint a = new Waypoint();
            CloneWP(new_WP, out a);

            // The ushort cast wraps a negative id_ref to a large value (-1 becomes 65535), so it
            // fails the upper bound; the >= 0 test is always true.
            ushort position = (ushort)a.id.id_ref;
            //let's use wp_ref as the position in the array
            if (position >= 0 && position < WPReservedListCount)
            {
                // Replacing an occupied slot first takes one off the count, so CountWP stays the
                // number of filled slots.
                if (Queue[position] != null)//sanity
                {
                    CountWP--;
                }
                // RemoveAt then Insert keeps Count at 8 and the other slots in place.
                Queue.RemoveAt(position);
                Queue.Insert(position, a);
                CountWP++;
                stateFP = true;
            }
            else
                throw new System.ArgumentException("Out of range!");
            
            
        }

        /// <summary>
        /// The index goes straight to the indexer, which throws ArgumentOutOfRangeException outside
        /// 0–7.
        /// </summary>
        public void Add_Waypoint_AT(Waypoint new_WP, int index)
        {
            Waypoint a = new Waypoint();
            CloneWP(new_WP, out a);
            if (Queue[index] == null)
                CountWP++;
            stateFP = true;
            Queue[index] = a;
            
        }

        /*                !SAFETY WARNING!
        /*          This method will delete a previous
         *       wp independently of its id. To delete a 
         *       specific wp, you could use DeleteAt (id) instead.  */
        public void RemovePreviousWayPoint(int index)
        {
            if (index >= 0 && index < WPReservedListCount)
            {
                if (Queue[index] != null)
                    CountWP--;
                Queue[index] = null;
                // The flight plan counts as not running once the count reaches zero.
                if (CountWP == 0)
                    stateFP = false;
            }
            else throw new System.ArgumentException("Out of range!");
        }

        public void ClearAll()
        {
            for (int i = 0; i < WPReservedListCount; i++)
            {
                Queue[i] = null;
            }

            CountWP = 0;
            current_wp = 0;
            stateFP = false;
        }


        /// <summary>
        /// Searches forward from index for a filled slot; on failure it returns false with -999.
        /// </summary>
        private bool Find_nextWP_onQueue(int index, out int nextWP_index)
        {
            bool found = false;
            int i = index;

            while (!found && stateFP)
            {
                i++;
                if (Queue[i] != null)
                    found = true;
                if (i == index)
                    stateFP = false;
                if (i == 15) i = -1;
            }
            if (found)
            {
                nextWP_index = i; return true;
            }
            else
            { nextWP_index = -999; return false; }
        }


        //Method that removes specific waypoints
        public void RemoveByID(id_wp id)
        {

            var i = searchByID(id);
            if (i >= 0)
            {
                CountWP--;
                if (CountWP == 0)
                    stateFP = false;
            }

            // A -1 from the search fails DeleteAt's range check, so an unknown id removes nothing.
            DeleteAt(i); //all those checks are inside the method
        }


        //This method search waypoint by id, realisticly it won't be used outside SafeNav except
        //for custom / future needs or debug purposes.
        public int searchByID(id_wp wp_id)
        {

            bool found = false;
            int i = 0;
            // Null slots are skipped, the first match wins, and -1 means none.
            while (!found && i < Queue.Count)
            {
                if (Queue[i] == null)
                {
                    i++;
                    continue;
                }

                // is it the one we're looking for?
                if (wp_id == ((Waypoint)Queue[i]).id)
                    found = true;
                else
                    i++;
            }

            if (found)
                return i;
            else
                return -1; //no waypoint found (message is logged at the caller method)
        }

        //This method deletes the waypoint at a specific position
        public void DeleteAt(int index)
        {

            if (Queue.Count != 0 && index >= 0 && index < Queue.Count)
            {
                // Nulling instead of removing keeps every other waypoint at its id_ref slot.
                Queue[index] = null;

            }

        }

        public Waypoint GetNextWP()
        {
            Waypoint b = new Waypoint();
            // Returns null for an empty slot; the cursor wraps to 0 after the last slot, as FMWA's
            // does, so the hold's waypoints come round again instead of running off the list.
            if (current_wp >= Queue.Count) current_wp = 0;
            b = (Waypoint)Queue[current_wp];
            current_wp++;
            if (current_wp == Queue.Count) current_wp = 0;
            return b;
        }

        /// <summary>
        /// returns the state of the flight plan (running or not running a FP).
        /// </summary>
        /// <returns></returns>
        public bool FP()
        {
            // True from the first add until RemovePreviousWayPoint or RemoveByID brings the count
            // to zero or ClearAll runs.
            if (stateFP == true)
                return true;
            else
                return false;
        }
    }
}
