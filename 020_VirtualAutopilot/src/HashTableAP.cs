/*
 * Maps AP slot numbers 0..capacity-1 to VAS ids in a Hashtable, one VAS id per slot. Add(int)
 * hands out the lowest free slot: with capacity 3 and slots 0 and 2 taken it returns 1, and it
 * returns -1 when all are taken.
 */
using System;
using System.Collections.Generic;
using System.Collections ;

namespace VirtualAutopilot
{
    class HashTableAP
    {
        private Hashtable ht;
        private int APcapacity;
        public HashTableAP(int APqueueLength)
        {
            ht=new Hashtable(APqueueLength );
            APcapacity = APqueueLength;
        }


        /// <summary>
        /// Rejects keys outside 0..capacity-1 and keys already used, so Count cannot pass the
        /// capacity.
        /// </summary>
        public bool Add( int id_AP, int id_VAS)
        {
            if (id_AP >= 0 && id_AP < APcapacity)
            {
                if (ht.ContainsKey(id_AP))
                    return false;
                else
                {
                    ht.Add(id_AP, id_VAS);
                    return true;
                }
            }
            else return false;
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
      
        /// <summary>
        /// The Hashtable yields null for a missing key, and unboxing null to int throws, so check
        /// Contains_id_AP first.
        /// </summary>
        public int get_id_VAS(int id_AP)
        {
            return (int)ht[id_AP];
        }

        /// <summary>
        /// ContainsValue scans every entry.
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

        /// <summary>
        /// True when every slot is taken; a capacity of 0 counts as full from the start.
        /// </summary>
        public bool IsFull( )
        {
            if (ht.Count == APcapacity )
                return true;
            else return false;

        }

        public int Add(int id_VAS)
        {
            // Uses the lowest free slot as the key and returns that key.
            for (int id_AP = 0; id_AP < APcapacity; id_AP++)
                if (Add(id_AP, id_VAS))
                    return id_AP;
            return -1;

        }
    }
}
