using System;
using System.Collections;
using System.Windows.Forms;
using USAL;
using System.Net.Sockets;

namespace VirtualAutopilot.Rover
{
    /// <summary>
    /// Fixed-size table matching AP waypoint slots to VAS waypoint ids. The slot index is the AP
    /// id, and a null slot means it is free.
    /// </summary>
    class ListAP
    {
        private ArrayList ht;

        private int APcapacity;

        public int APBusyPos = 0;

        public ListAP(int APqueueLength)
        {
            APcapacity = APqueueLength;
            ht = new ArrayList(APcapacity);

            // Pre-filling with nulls makes Count equal capacity, so slots can be indexed directly.
            for (int i = 0; i < APcapacity; i++)
            {
                ht.Add(null);
            }
        }

        /// <summary>
        /// Method to add a new couple (waypoint id, VAS id) into the correspondance queue
        /// </summary>
        /// <param name="id_AP">waypoint id from AP</param>
        /// <param name="id_VAS">waypoint id from VAS</param>
        /// <returns>true if we add the couple, false otherwise</returns>
        public bool Add(int id_AP, int id_VAS)
        {
            // Only this Add checks the range. Remove, Contains_id_AP and get_id_VAS throw for an
            // index outside 0..capacity-1.
            if (id_AP < 0 || id_AP >= APcapacity)
                return false;

            // An occupied slot is never overwritten, so a pair is rejected until the slot is
            // removed.
            if (ht[id_AP] != null)
                return false;
            else
            {
                ht[id_AP] = new USAL.id_wp(id_VAS, "", "");
                // APBusyPos counts the occupied slots, and IsFull relies on it matching the number
                // of non-null entries.
                APBusyPos++;
                return true;
            }
        }

        /// <summary>
        /// Method to remove a waypoint id[couple(id_AP,id_VAS)] from queue.
        /// </summary>
        /// <param name="id_AP">id_AP = waypoint id from AP</param>
        /// <returns>true if we remove the id_AP, false otherwise</returns>
        public bool Remove(int id_AP)
        {
            if (ht[id_AP] != null)
            {
                USAL.id_wp removedId = get_id_VAS(id_AP);
                ht[id_AP] = null;
                APBusyPos--;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Method to clear the queue
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < APcapacity; i++)
            {
                ht[i] = null;
            }
            APBusyPos = 0;
        }

        /// <summary>
        /// Method to check if id_AP allready exists in queue
        /// </summary>
        /// <param name="id_AP">id from Virtual Autopilot struct</param>
        /// <returns>true if id existe, false otherwise</returns>
        public bool Contains_id_AP(int id_AP)
        {
            if (ht[id_AP] != null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Method to get waypoint id from AP
        /// </summary>
        /// <param name="id_VAS">waypoint id from VAS</param>
        /// <returns>waypoint id from AP if success, -1 if failed</returns>
		public int get_id_AP(USAL.id_wp id_VAS)
        {
            bool found = false;
            int i = 0;
            while ((found == false) && (i < APcapacity))
            {
                // Linear scan that returns the lowest slot holding the id. If an id was added
                // twice, only the first slot is found.
                if (ht[i] == null || ((USAL.id_wp)ht[i]) != id_VAS)
                    i++;
                else
                    found = true;
            }
            if (!found)
                return -1;
            else
                return i;
        }

        /// <summary>
        /// Method to get waypoint id from VAS, using waypoint id from AP
        /// </summary>
        /// <param name="id_AP">waypoint id from AP</param>
        /// <returns>waypoint id from VAS</returns>
		public USAL.id_wp get_id_VAS(int id_AP)
        {
            // Casting a null slot to the id_wp struct throws, so callers must check Contains_id_AP
            // first.
            return (USAL.id_wp)ht[id_AP];
        }

        /// <summary>
        /// Method to get the length of the queue
        /// </summary>
        /// <returns>length of queue</returns>
        public int Length()
        {
            // Always equals capacity, not the number of occupied slots; use APBusyPos for that.
            return ht.Count;
        }

        public bool IsFull()
        {
            if (APBusyPos == APcapacity)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Method to add a new waypoint id into the correspondance queue.
        /// Only send the waypoint id of VAS id.
        /// /!\ This method don't actualize the waypoint id from AP.
        /// </summary>
        /// <param name="id_VAS">waypoint id from VAS</param>
        /// <returns>The associated AP waypoint id, -1 if failed</returns>
        public int Add(USAL.id_wp id_VAS)
        {
            // Takes the lowest free slot, so freed slots are reused before higher ones.
            if (!IsFull())
            {
                bool find = false;
                int i = 0;
                while ((find == false) && (i < APcapacity))
                {
                    if (ht[i] == null)
                        find = true;
                    else
                        i++;
                }
                if (find)
                {
                    Console.WriteLine(i);
                    ht[i] = id_VAS;
                    APBusyPos++;
                    return i;
                }
                else
                    return -1;
            }
            else
                return -1;
        }

    }//class
}//namespace
