using System.Collections;

namespace VirtualAutopilot.Paparazzi
{
    class ListAP
    {
        ArrayList ht; //array list instead hashtable due to time constraints
        int APcapacity;
        public int APBusyPos = 0;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="APqueueLength">Autopilot (Paparazzi) queue length</param>
        public ListAP(int APqueueLength)
        {
            APcapacity = APqueueLength;
            ht = new ArrayList(APcapacity);
            //initialize every element to null
            for (int i = 0; i < APcapacity; i++)
                ht.Add(null);
        }
        /// <summary>
        /// verifies ht bounds and stores id_VAS at id_AP
        /// </summary>
        /// <param name="id_AP">Autopilot (Paparazzi) id</param>
        /// <param name="id_VAS">Virtual Autopilot id</param>
        /// <returns>true to add or false to not add</returns>
        public bool Add(int id_AP, int id_VAS)
        {
            if (id_AP >= 0 && id_AP < APcapacity)
            {
                if (ht[id_AP] != null)
                    return false;
                else
                {
                    ht[id_AP] = new USAL.id_wp(id_VAS, "", "");
                    APBusyPos++;
                    return true;
                }
            }
            else
                return false;
        }
        /// <summary>
        /// removes element with the specified key at id_AP, if it exists. If not nothing is removed.
        /// </summary>
        /// <param name="id_AP"></param>
        /// <returns>true if key was found and removed or false if it wasn't</returns>
        public bool Remove(int id_AP)
        {
            if (id_AP >= 0 && id_AP < APcapacity && ht[id_AP] != null)
            {
                USAL.id_wp id_vas = get_id_VAS(id_AP);
                //remove by putting node value to null
                ht[id_AP] = null;
                APBusyPos--;
                return true;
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
        /// <summary>
        /// check if AP hashtable contains id_AP
        /// </summary>
        /// <param name="id_AP"></param>
        /// <returns>true if it contains or otherwise</returns>
        public bool Contains_id_AP(int id_AP)
        {
            if (id_AP >= 0 && id_AP < APcapacity && ht[id_AP] != null)
                return true;
            else
                return false;
        }
        public int get_id_AP(USAL.id_wp id_VAS)
        {
            bool found = false;
            int key = 0;
            while (!found && key < APcapacity)
            {
                //get value for key
                if (ht[key] != null)
                {
                    if ((USAL.id_wp)ht[key] != id_VAS)
                        key++;
                    else if ((USAL.id_wp)ht[key] == id_VAS)
                        found = true;
                }
                else
                    key++;
            }

            if (!found)
                return -1;
            else
                return key;
        }
        /// <summary>
        /// get VAS id with an AP key
        /// </summary>
        /// <param name="id_AP"></param>
        /// <returns></returns>
        public USAL.id_wp get_id_VAS(int id_AP)
        {
            return (USAL.id_wp)ht[id_AP];
        }
        public int Length()
        {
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
        /// add to first available position
        /// </summary>
        /// <param name="id_VAS"></param>
        /// <returns>AP id or -1 if adding is not available</returns>
        public int Add(USAL.id_wp id_VAS)
        {
            if (!IsFull())
            {
                bool found = false;
                int key = 0;
                while (!found && key < APcapacity)
                {
                    //get value for key
                    if (ht[key] == null)
                        found = true;
                    else
                        key++;
                }

                if (found)
                {
                    ht[key] = id_VAS;
                    APBusyPos++;
                    return key;
                }
                else
                    return -1;
            }
            else
                return -1;
        }
    }
}
