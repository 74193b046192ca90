using USAL;
using System.Collections;

namespace VirtualAutopilot
{
    /// <summary>
    /// Fixed-size table where the index is the onboard waypoint slot and the value is the service
    /// waypoint. Null marks a free slot, and APBusyPos counts occupied slots.
    /// </summary>
    class ListAP
    {
        ArrayList ht;                   //holds the data
        private int APcapacity;
        public int APBusyPos = 0;

        public ListAP(int APqueueLength)
        {
            APcapacity = APqueueLength;
            // Pre-filled with nulls so every slot can be indexed. Length therefore returns the
            // capacity, not the occupancy.
            ht = new ArrayList(APcapacity);
            for (int i = 0; i < APcapacity; i++)
            {
                ht.Add(null);
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ListAP()
        { }

        /// <summary>
        /// Add an id_wp to the list. 
        /// This function returns false if the position is non-null.
        /// This function returns false if id_AP is out of the range of the list.
        /// </summary>
        /// <param name="id_AP"></param>
        /// <param name="id_VAS"></param>
        /// <returns></returns>
        public bool Add(int id_AP, int id_VAS)
        {
            if (id_AP < 0 || id_AP >= APcapacity)
                return false;
            // An occupied slot is never overwritten; the caller must Remove it first.
            if (ht[id_AP] != null)
                return false;
            ht[id_AP] = new id_wp(id_VAS, "", "");
            APBusyPos++;
            return true;
        }
        /// <summary>
        /// This function returns false if the position is null.
        /// </summary>
        /// <param name="id_AP"></param>
        /// <returns></returns>
        public bool Remove(int id_AP)
        {
            // There is no bounds check here: an out-of-range id_AP throws
            // ArgumentOutOfRangeException from ArrayList.
            if (ht[id_AP] != null)
            {
                id_wp lol = get_id_VAS(id_AP);
                ht[id_AP] = null;
                APBusyPos--;
                return true;
            }
           return false;
        }
        /// <summary>
        /// This function clears the list.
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
        /// This function returns true if his id_AP is in the ArrayList.
        /// </summary>
        /// <param name="id_AP"></param>
        /// <returns></returns>
        public bool Contains_id_AP(int id_AP)
        {
            if (ht[id_AP] != null)
                return true;
            else
                return false;
        }
        /// <summary>
        /// This function returns -1 if does not exist id_AP.
        /// </summary>
        /// <param name="id_VAS"></param>
        /// <returns></returns>
        public int get_id_AP(id_wp id_VAS)
        {
            bool found = false;
            int cont_pos = 0;
            while (!found && cont_pos < APcapacity)
            {
                // Linear scan that returns the lowest slot holding id_VAS.
                if (ht[cont_pos] == null || ((id_wp)ht[cont_pos]) != id_VAS)
                    cont_pos++;
                else if ((id_wp)ht[cont_pos] == id_VAS)
                    found = true;
            }
            if (!found)
                return -1;
            return cont_pos;
        }
        /// <summary>
        /// This function returns null if the table is empty in this position.
        /// </summary>
        /// <param name="id_AP"></param>
        /// <returns></returns>
        public id_wp get_id_VAS(int id_AP)
        {
            return (id_wp)ht[id_AP];
        }

        /// <summary>
        /// This function returns the length of the List.
        /// </summary>
        /// <returns></returns>
        public int Length()
        {
            return ht.Count;
        }

        public bool IsFull()
        {
            // APBusyPos is public and matches the table only while it is changed solely through
            // these methods.
            if (APBusyPos == APcapacity)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Fills the lowest free slot and returns its index, or -1 when full. Example: with
        /// capacity 3 and slots 0 and 2 used, it returns 1.
        /// </summary>
        public int Add(id_wp id_VAS)
        {
            if (!IsFull())
            {
                bool found = false;
                int cont_pos = 0;
                while (!found && cont_pos < APcapacity)
                {
                    if (ht[cont_pos] == null)
                        found = true;
                    else
                        cont_pos++;
                }
                if (found)
                {
                    ht[cont_pos] = id_VAS;
                    APBusyPos++;
                    return cont_pos;
                }
            }
            return -1;
        }
    }
}
