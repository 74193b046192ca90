using System;
using System.Collections;

namespace VirtualAutopilot.FlightGear
{
    /// <summary>
    /// Maps autopilot slot ids in the range [0, capacity) to VAS waypoint ids. Each slot holds at
    /// most one entry.
    /// </summary>
    class HashTableAP
    {
        private Hashtable ht;
        private int APcapacity;

        public HashTableAP(int APqueueLength)
        {
            ht = new Hashtable(APqueueLength);
            APcapacity = APqueueLength;
        }

        /// <summary>
        /// Returns false, without throwing, when the slot is out of range or already taken.
        /// </summary>
        public bool Add(int id_AP, int id_VAS)
        {
            if (id_AP >= 0 && id_AP < APcapacity)
            {
                if (ht.ContainsKey(id_AP)) //comprueba que la key no existia anteriormente
                    return false;
                else
                {
                    ht.Add(id_AP, id_VAS);
                    return true;
                }
            }
            else
                return false;
        }

        public bool Remove(int id_AP)
        {
            if (ht.ContainsKey(id_AP))
            {
                ht.Remove(id_AP);
                return true;
            }
            else
                return false;
        }

        public void Clear()
        {
            ht.Clear();
        }

        public bool Contains_id_AP(int id_AP)
        {
            if (ht.ContainsKey(id_AP))
                return true;
            else
                return false;
        }

        public int get_id_VAS(int id_AP)
        {
            // Throws NullReferenceException if id_AP is absent, because the unboxing cast receives
            // null.
            return (int)ht[id_AP];
        }

        /// <summary>
        /// A linear scan over all values.
        /// </summary>
        public bool Contains_id_VAS(int id_VAS)
        {
            if (ht.ContainsValue(id_VAS))
                return true;
            else
                return false;
        }

        public int Length()
        {
            return ht.Count;
        }

        public bool IsFull()
        {
            if (ht.Count == APcapacity)
                return true;
            else
                return false;
        }


        /// <summary>
        /// Añade el id del VAS en la siguiente posicion libre del AP
        /// </summary>
        /// <param name="id_VAS"></param>
        /// <returns></returns>
        public int Add(int id_VAS)
        {
            // Uses the lowest free slot. On success it returns the slot plus one. For example,
            // adding to an empty table fills slot 0 and returns 1.
            for (int i = 0; i < APcapacity; i++)
                if (!ht.ContainsKey(i) && Add(i, id_VAS))
                    return i + 1;
            return -1;
        }
    }
}
