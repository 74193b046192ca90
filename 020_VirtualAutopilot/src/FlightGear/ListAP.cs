/*
 * Keeps a fixed number of slots, indexed by AP id, each holding null or an USAL.id_wp. APBusyPos
 * counts the filled slots and is kept in step by both Add overloads, Remove and Clear. Add(int,
 * int) fills a chosen slot with a new id_wp built from the VAS id, Add(id_wp) takes the first
 * empty slot, and get_id_AP searches from an id_wp back to its slot.
 */
using System.Collections;

namespace VirtualAutopilot.FlightGear
{
    public class ListAP
    {

        private ArrayList ht;
        private int APcapacity;
        public int APBusyPos=0;

        public ListAP(int APqueueLength)
        {
           
            APcapacity=APqueueLength;
            ht=new ArrayList( APcapacity );
            // Pre-filling with nulls makes every slot index valid from the start.
            for(int i=0; i<APcapacity; i++)
            {
                ht.Add(null);
            }
         

        }
        /// <summary>
        /// Leaves the list unallocated and the capacity at 0.
        /// </summary>
        public ListAP()
        {

        }


        public bool Add(int id_AP, int id_VAS)
        {
            if (id_AP >= 0 && id_AP < APcapacity)
            {
                if (ht[id_AP] != null)
                    return false;
                else
                {
                    ht[id_AP]=new USAL.id_wp(id_VAS, "", "");
                    APBusyPos++;
                    return true;
                }
            }
            else return false;
        }

        /// <summary>
        /// id_AP must lie in 0..capacity-1, since the ArrayList indexer throws outside that range.
        /// An empty slot returns false and leaves the count unchanged.
        /// </summary>
        public bool Remove(int id_AP)
        {
            if (ht[id_AP] != null)
            {
                USAL.id_wp toRemove = get_id_VAS( id_AP);
                ht[id_AP] = null;
                APBusyPos--;
                return true ;
            }
            else
                return false;
 
        }

        public void Clear()
        {
            for (int i = 0; i < APcapacity; i++)
            {
                ht[i] = null;
            }
            APBusyPos = 0;
        }

        public bool Contains_id_AP(int id_AP)
        {
            if (ht[id_AP] != null)
                return true;
            else
                return false;

        }
      
        public int get_id_AP(USAL.id_wp id_VAS)
        {
         
            bool flag = false ;
            int i = 0;
            while (!flag && i < APcapacity)
            {
                // Compares with the id_wp == and != operators and stops at the first match; -1
                // means no slot matched.
                if (ht[i] == null || (USAL.id_wp)ht[i] != id_VAS)
                    i++;
                else
                    if ((USAL.id_wp)ht[i] == id_VAS) flag = true;
            }

            if (flag == false) return -1;
            return i;


        }
        
        public USAL.id_wp get_id_VAS(int id_AP)
        {
            return (USAL.id_wp )ht[id_AP];
        }

        /// <summary>
        /// Counts every slot, empty ones included, so it equals the capacity; the occupied count is
        /// APBusyPos.
        /// </summary>
        public int Length()
        {
            return ht.Count;
        }

        //verifica empty space.
        public bool IsFull()
        {
            if (APBusyPos == APcapacity )
                return true;
            else return false;

        }

        /// <summary>
        /// Returns the slot used, e.g. slots [x, null, y] give 1, or -1 when none is free.
        /// </summary>
        public int Add(USAL.id_wp id_VAS)
        {
            if (!IsFull())
            {
                bool flag = false ;
                int i = 0;
                while (!flag && i < APcapacity)
                {
                    if (ht[i] == null)
                        flag = true;
                    else
                        i++;
                }
                if (flag == true)
                {
                    ht[i] = id_VAS;
                    APBusyPos++;
                    return i;
                }
                else
                    return -1;

            }

            return -1;
        }
    }
}
