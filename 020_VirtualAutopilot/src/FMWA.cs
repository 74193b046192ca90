/*
 * Holds a flight plan as a fixed row of 20 slots, each null or holding a copy of a waypoint.
 * Add_Waypoint picks the slot from the waypoint's id reference and Add_Waypoint_AT from an
 * explicit index, while the remove methods set slots back to null. CountWP and the flightplan flag
 * read by FP are kept by the add methods, RemovePreviousWayPoint and ClearAll. GetNextWP walks the
 * slots in a cycle with its own cursor.
 */
using System;
using System.Collections;

using USAL;

namespace VirtualAutopilot
{
    public class FMWA
    {
        public bool FP()
        {
            if (flightplan) return true;
            else return false;
        }

        /// <summary>
        /// The constructor fills this with WPReservedListCount nulls so that every slot index
        /// exists; ArrayList.Synchronized locks each single call, not a sequence of calls.
        /// </summary>
        public ArrayList FPQueue = ArrayList.Synchronized(new ArrayList());
        int current_wp = 0;
        int CountWP = 0;
        bool flightplan = false;
        int WPReservedListCount = 20;

        public FMWA()
        {
            for (int i = 0; i < WPReservedListCount; i++)
            {
                FPQueue.Add(null);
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
            Waypoint cWp = new Waypoint();
            // The plan stores a new Waypoint carrying the caller's field values, not the caller's
            // object.
            CloneWP(new_WP, out cWp);
            byte[] bytes_wp_ref = BitConverter.GetBytes(cWp.id.id_ref);
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes_wp_ref);
            }
            // The slot index is read from the first two bytes of id_ref's byte form; only 0 to 19
            // are accepted, anything else throws ArgumentException.
            UInt16 wp_index = BitConverter.ToUInt16(bytes_wp_ref, 0);

            if (wp_index >= 0 && wp_index < WPReservedListCount)
            {
                // Replacing a filled slot decrements first, so the increment below leaves CountWP
                // unchanged; RemoveAt followed by Insert keeps the list at 20 entries.
                if (FPQueue[wp_index] != null)
                {
                    CountWP--;
                }
                FPQueue.RemoveAt(wp_index);
                FPQueue.Insert(wp_index, cWp);
                CountWP++;
                flightplan = true;
            }
            else
            {
                throw new ArgumentException("Out of range!");
            }
        }
        public void Add_Waypoint_AT(Waypoint new_WP, int index)
        {
            Waypoint cWp = new Waypoint();
            CloneWP(new_WP, out cWp);
            // There is no range check here: an index outside the list makes the ArrayList indexer
            // throw ArgumentOutOfRangeException.
            if (FPQueue[index] == null) CountWP++;
            flightplan = true;
            FPQueue[index] = cWp;
        }
        public void RemovePreviousWayPoint(int index)
        {
            // CountWP drops only when the slot was filled.
            if (index >= 0 && index < WPReservedListCount)
            {
                if (FPQueue[index] != null) CountWP--;
                FPQueue[index] = null;
                if (CountWP == 0) flightplan = false;

            }
            else
            {
                throw new ArgumentException("Out of range!");
            }
        }
        public void ClearAll()
        {
            for (int i = 0; i < WPReservedListCount; i++)
            {
                FPQueue[i] = null;
            }
            CountWP = 0;
            flightplan = false;
        }
        /// <summary>
        /// Scans the slots after index for the next filled one, wrapping to slot 0 after slot 15.
        /// For example, with index 14, slot 15 empty and slot 2 filled, it checks 15, then 0, 1 and
        /// 2, and returns 2. If the scan comes back to index itself, flightplan is cleared. The
        /// method returns false with -999 when nothing is found.
        /// </summary>
        bool Find_nextWP_onQueue(int index, out int nextWP_index)
        {
            bool nextWP = false;
            int j = index;
            while (!nextWP && flightplan)
            {
                j++;
                if (FPQueue[j] != null) nextWP = true;
                if (j == index) flightplan = false;
                if (!nextWP && j == 15) j = -1;
            }
            if (nextWP)
            {
                nextWP_index = j;
                return true;
            }
            else
            {
                nextWP_index = -999;
                return false;
            }

        }
        public void RemoveByID(id_wp id)
        {
            // An id that is not in the plan (-1) removes nothing.
            int index = searchByID(id);
            if (index != -1) DeleteAt(index);
        }
        /// <summary>
        /// Linear scan that skips empty slots and returns the first slot whose id matches, or -1.
        /// </summary>
        public int searchByID(id_wp wp_id)
        {
            bool find = false;
            int i = 0;
            while (!find && i < FPQueue.Count)
            {
                if (FPQueue[i] == null)
                {
                    i++;
                    continue;
                }
                // Compared by value, so an equal copy of the id (as one received from the network) matches.
                if (wp_id == ((Waypoint)FPQueue[i]).id) find = true;
                else i++;
            }
            if (find) return i;
            else return -1;
        }
        public void DeleteAt(int index)
        {
            // Only empties the slot; CountWP and flightplan are left as they are.
            if (FPQueue.Count != 0 && index < FPQueue.Count)
            {
                FPQueue[index] = null;
            }
        }
        public Waypoint GetNextWP()
        {
            Waypoint headWP = new Waypoint();
            // Returns whatever is in the cursor's slot, null included, then advances the cursor,
            // wrapping to 0 after the last slot.
            headWP = (Waypoint)FPQueue[current_wp];
            current_wp++;
            if (current_wp == FPQueue.Count)
            {
                current_wp = 0;
            }
            return headWP;
        }
    }
}
