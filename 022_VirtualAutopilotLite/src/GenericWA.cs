using System;
using System.Collections;
using USAL;


namespace VirtualAutopilotLite
{

    /// <summary>
    /// Eight fixed reserved slots, where a null entry means empty. CountWP tracks how many slots
    /// are filled, and stateFP is true while that count is positive.
    /// </summary>
    public class GenericWA
    {


        public ArrayList Queue = ArrayList.Synchronized(new ArrayList());

        private int current_wp = 0;
        private int CountWP = 0;
        private bool stateFP = false;

        private int WPReservedListCount = 8;

        public GenericWA()
        {
            // Pre-fills with nulls so that indexing by id_ref is valid right away.
            for (int i = 0; i < WPReservedListCount; i++)
            {
                Queue.Add(null);
            }
        }

        private void CloneWP(Waypoint inwp, out Waypoint outwp) {
            outwp = new Waypoint();
            outwp.altitude = inwp.altitude;
            outwp.id = inwp.id;
            outwp.latitude = inwp.latitude;
            outwp.longitude = inwp.longitude;
            outwp.speed = inwp.speed;
        }
        /// <summary>
        /// Aggiunge alla lista specializzata un wp in ingresso ovveroo in posizione specifica (ID)
        /// </summary>
        /// <param name="new_WP"></param>
        public void Add_Waypoint(Waypoint new_WP)
        {
            /*
             * Il waypoint passato per valore è clonato per evitare effetti collaterali
             */
            Waypoint clone_new_WP = new Waypoint();
            CloneWP(new_WP, out clone_new_WP);
            //Verifica del parametro ID
            ushort tmp_idwp = (ushort)clone_new_WP.id.id_ref;
            if (tmp_idwp >= 0 && tmp_idwp < WPReservedListCount)
            {
                // Replacing an occupied slot leaves the count unchanged: it is decremented and
                // then incremented again.
                if (Queue[tmp_idwp] != null)
                {
                    CountWP--;
                }
                Queue.RemoveAt(tmp_idwp);
                Queue.Insert(tmp_idwp, clone_new_WP);
                CountWP++;
                stateFP = true; // Lo stato dipende dalla presenza e da quanti wp
                return;
            }
            // Ids outside 0..7 are rejected.
            throw new ArgumentException("Out of range!");
        }

        /// <summary>
        /// In stuazioni front-end mette in un'indice preimpostato un wa opportuno....
        /// </summary>
        /// <param name="new_WP"></param>
        /// <param name="index"></param>
        public void Add_Waypoint_AT(Waypoint new_WP, int index)
        {

            Waypoint clone_new_WP = new Waypoint();
            CloneWP(new_WP, out clone_new_WP);
            if (Queue[index] == null)
                CountWP++;
            stateFP = true;
            // Stores the clone, and raises the count only when the slot was empty.
            Queue[index] = clone_new_WP;

        }

        /// <summary>
        /// Metodo di preimpostazione indice: in indice in input 
        /// </summary>
        /// <param name="index"></param>
        /// 
        public void RemovePreviousWayPoint(int index)
        {

            if (index >= 0 && index < WPReservedListCount) //controllo dell'indice in input...
            {
                // The count drops only when the slot was filled.
                if (Queue[index] != null)
                    CountWP--;
                Queue[index] = null;
                if (CountWP == 0) // Non si hanno più WPreserved
                    stateFP = false; // FP disattivato in quanto non ci sono più wp


                
            }else
                throw new ArgumentException("Out of range!");

        }

        /// <summary>
        /// Resetta la lista di WP reservati
        /// </summary>
        public void ClearAll() {
             for (int i = 0; i < WPReservedListCount; i++)
            {
                Queue[i] = null;
            }
            CountWP = 0;// pulizia del counter
            current_wp = 0;
            stateFP = false; // FP disattivato in quanto non ci sono più wp
        }

        /// <summary>
        /// Restituisce true se ha trovato il wp_succeessivo
        /// </summary>
        /// <param name="index"></param>
        /// <param name="nextWP_index"></param>
        /// <returns></returns>
        private bool Find_nextWP_onQueue(int index, out int nextWP_index)
        {
            bool find = false;
            int i = index;
            // Scans forward from index, wrapping to slot 0 after slot 7. It stops on the first
            // non-null slot, or clears stateFP after a full lap with nothing found.
            while (!find && stateFP)
            {
                i++;//uno avanti ma dal wp che serve (in index)
                if (Queue[i] != null)
                    find = true;
                // se il controllo supera tutte le posizioni dell'array, si rinizia dalla prima posizione
                if (i == index)// end of search
                    stateFP = false;
                if (!find && i == WPReservedListCount - 1)
                    i = -1;
                
            }//end of while
            if (find)
            {
                nextWP_index = i;
                return true;
            }
            else
            {
                // -999 is the sentinel for "none found".
                nextWP_index = -999;
                return false;
            }



        }

        /// <summary>
        /// Rimozione per TAG=IDENTIFICATIVO 
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public void RemoveByID(USAL.id_wp id)
        {
            int i = searchByID(id);
            // searchByID returns -1 when the id is absent, and DeleteAt ignores -1, so removing an
            // unknown id does nothing. CountWP is lowered only when the id is found.
            if (i >= 0)
            {
                CountWP--;
                if (CountWP == 0)
                    stateFP = false;
            }
            DeleteAt(i);//id lo trova la search, la delete non fa la ricerca
        }



        /// <summary>
        /// Cerca l'indice di un wp passandone l'identificatore
        /// </summary>
        /// <param name="wp_id"></param>
        /// <returns></returns>
        public int searchByID(USAL.id_wp wp_id)
        {
            bool find = false;
            int i = 0;
            while (!find && i < Queue.Count)
            {
                if (Queue[i] == null)
                {
                    i++;
                }
                else 
                {
                    // == on id_wp uses reference equality unless id_wp overloads it.
                    if (wp_id == ((USAL.Waypoint)Queue[i]).id)
                        find = true;
                    else
                        i++;
                }
            }//end of while

            if (find)
                return i;
            else
                return -1;

        }

        /// <summary>
        /// Cancella un WP in base all'indice precedentemente cercato....
        /// </summary>
        /// <param name="index"></param>
        public void DeleteAt(int index)
        {
            if (Queue.Count != 0 && index >= 0 && index < Queue.Count)
            {
                Queue[index] = null;
            }
        }

        /// <summary>
        /// Restituiisce il wp successivo, restituisce null se finito...
        /// </summary>
        /// <returns></returns>
        public USAL.Waypoint GetNextWP()
        {
            // Empty slots are skipped; at the end null is returned and the cursor restarts.
            while (current_wp < Queue.Count && Queue[current_wp] == null)
                current_wp++;
            if (current_wp >= Queue.Count)
            {
                current_wp = 0;
                return null;
            }
            USAL.Waypoint returned_WA;
            returned_WA = (USAL.Waypoint)Queue[current_wp];
            current_wp++;
            return returned_WA;//Returns null, if there are not more WA on the FPMWQ

        }

        public Boolean FP() {
            if(stateFP)
                return true;
            else
                return false;
            
        }
    }
}
