using System;
using System.Collections.Generic;
using System.Collections;
using USAL;

namespace VirtualAutopilot
{
    //FPMWQ = Flight Plan Manager Waypoint Queue
    internal class FPMWQ
    {
        /// <summary>
        /// Waypoint list with cursors: download is the next index to hand to the autopilot, tail
        /// follows the count, and head is -1 when unset.
        /// </summary>
        private ArrayList VasWaypointQueue;    
        public int download;
        public int head;
        public int tail;
        public bool threadActive;

        public FPMWQ()
        {
            VasWaypointQueue = new ArrayList();
            download = 0;
            head = -1; // MSG_ERROR = -1
            tail = 0;
        }
        private void CloneWP(Waypoint inwp, out Waypoint outwp)
        {
            outwp = new Waypoint();
            outwp.altitude = inwp.altitude;
            outwp.latitude = inwp.latitude;
            outwp.longitude = inwp.longitude;
            outwp.speed = inwp.speed;
            outwp.id = inwp.id;
        }

        public void Add(Waypoint w)
        {
            Waypoint a = new Waypoint();
            CloneWP(w, out a);

            VasWaypointQueue.Add(a);
            // tail follows Count on every Add.
            tail++;
        }

        public Waypoint GetandDelete()
        {
            if (VasWaypointQueue.Count != 0)
            {
                Waypoint a = (Waypoint)VasWaypointQueue[0];
                // Removing the front shifts every element down one, so all three cursors drop by
                // one to keep pointing at the same waypoints.
                VasWaypointQueue.RemoveAt(0);
                if (download > 0)
                    download--;
                head--;
                tail--;
                return a;
            }
            else
                return null; //no element or all elements were consumed


        }

        public Waypoint GetandStay()
        {
            // Reads without removing; returns null once download reaches tail.
            if (VasWaypointQueue.Count != 0 && download < tail)
            {
                Waypoint a = (Waypoint)VasWaypointQueue[download];
                download++;
                return a;
            }
            else
                return null; //no element or all elements were consumed


        }

        public void DeleteAt(int index)
        {

            if (VasWaypointQueue.Count != 0 && index >= 0 && index < VasWaypointQueue.Count)
            {
                VasWaypointQueue.RemoveAt(index);
                tail--;
                // Cursors move only when the removed element lay before them. Example: with
                // download at 3, removing index 1 gives download 2, still the same waypoint.
                if (index < head)//Removed before the current head!
                {
                    head--; //Current head needs one decrement in order to be safe!
                }
                if (index < download) //removed before the next WP to be downloaded
                {
                    download--;//Next download also needs to update
                }
            }

        }

        public void ClearAll()
        {
            //The next four lines could be replaced by just VasWaypointQueue.Clear, however it is safer to keep it like this 
            //in case we happen to use different variables to control the array

            VasWaypointQueue.Clear();

            download = 0; //restarts the count
            tail = 0;
            head = -1;

        }

        public int getDownloadIndex()
        {
            return download;
        }

        //tail necessita de refresh no inicio
        public int getTailIndex()
        {
            // Resyncs tail from Count before returning it.
            tail = VasWaypointQueue.Count;
            return tail;
        }

        public int getHeadIndex()
        {
            return head;
        }


        public int searchByID(id_wp wp_id)
        {

            bool found = false;
            int i = 0;
            while (!found && i < VasWaypointQueue.Count)
            {

                // is it the one we're looking for?
                if (wp_id.Equals(((Waypoint)VasWaypointQueue[i]).id))
                    found = true;
                else
                    i++;
            }

            if (found)
                return i;
            else
                return -1; //no waypoint found (message is logged at the caller method)

        }


        //Method that removes specific waypoints
        public void RemoveByID(id_wp id)
        {

            var i = searchByID(id);

            // A -1 from the search fails DeleteAt's range check, so an unknown id removes nothing.
            DeleteAt(i); //all those checks are inside the method
        }

        //Service which sends the waypoint to the autopilot

        public void WPFlown(int wp_id)
        {
            // Sends the waypoint at download. On 0 (autopilot list full) download stays put, so
            // the next call retries the same waypoint.
            if (download < VasWaypointQueue.Count && GlobalArea_VAS.getInstance().autopilot.SendWP((Waypoint)VasWaypointQueue[download]) == 1)
            {
                download++;
            }
            else
            {
                //não pode ser feito
            }
        }

        /// <summary>
        /// Blocks the caller for 5 s before clearing; threadActive goes false only after the clear.
        /// </summary>
        public void CleanFPfunction()
        {
            System.Threading.Thread.Sleep(5000);
            ClearAll();
            Console.WriteLine("Time elapsed. FP Cleared");
            threadActive = false;
        }
    }
}
