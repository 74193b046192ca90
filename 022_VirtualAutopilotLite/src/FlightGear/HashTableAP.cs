using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

namespace VirtualAutopilotLite.FlightGear
{ 
    /// <summary>
    /// Maps autopilot slot ids to VAS ids. Slot ids run from 0 to capacity-1, and each slot id is
    /// stored at most once.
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
        //Add AP and id_VAS to hash Table
        public bool Add(int id_AP,int id_VAS)
        {
            // Out-of-range ids and duplicate keys return false, so Count never exceeds APcapacity.
            if ((id_AP >= 0) && (id_AP < APcapacity))
            {
                if (ht.ContainsKey(id_AP))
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
            // A missing key yields null and the unboxing cast throws, so call Contains_id_AP
            // first.
            return (int)ht[id_AP];
        }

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
        /// Uses the lowest free slot as the key. Returns that slot plus one, which is the count
        /// after insertion when the slots below it are filled, or -1 when none is free.
        /// </summary>
        public int Add(int id_VAS) //Añade simplemente a continuación de la posición
        {
            for (int i = 0; i < APcapacity; i++)
                if (!ht.ContainsKey(i) && Add(i, id_VAS))
                    return i + 1;
            return -1;
        }
    }
}
