using System;
using System.Threading;
using VirtualAutopilotInterface;
using System.Collections;
using USAL;
namespace VirtualAutopilotLite
{
    /// <summary>
    /// Object that manage a queue of multiple waypoints
    /// </summary>
    internal class FPMWQ
    {
        /// <summary>
        /// Queue of Waypoints
        /// </summary>
        private ArrayList VasWaypointQueue;

        /// <summary>
        /// Indicates the position of the Waypoint that is currently sending.
        /// </summary>
        public int download;

        /// <summary>
        /// Indices of the structure. Order is no established and depends on atrribute calls and ending tail and head indices might be out of order
        /// </summary>
        public int head; public int tail;
   
        public bool threadActive;

        /// <summary>
        /// Start state has nothing sent (download 0), an empty queue (tail 0) and head -1. ClearAll
        /// restores the same values.
        /// </summary>
        public FPMWQ()
        {
            VasWaypointQueue = new ArrayList();
            
            download = 0;
            head = -1;
            tail = 0;
        }

        //Clona a los Waypoints aux
        private void CloneWP(Waypoint inwp, out Waypoint outwp)
        {
            outwp = new Waypoint();
            outwp.altitude = inwp.altitude;
            outwp.latitude = inwp.latitude;
            outwp.longitude = inwp.longitude;
            outwp.speed = inwp.speed;
            outwp.id = inwp.id;
        }
        /// <summary>
        /// Adds a new Waypoint to the bottom of the queue
        /// </summary>
        public void Add(Waypoint w)
        {
            
            // Only altitude, latitude, longitude, speed and id are copied, so other Waypoint
            // fields take their defaults in the queued copy.
            Waypoint aux = new Waypoint();
            CloneWP(w, out aux);
            VasWaypointQueue.Add(aux);

            tail++;
        }

        /// <summary>
        /// returns the waypoint and deletes
        /// </summary>
        public Waypoint GetandDelete()
        {
            // Removing the front shifts every item down by one, so download, head and tail are
            // lowered to keep pointing at the same items.
            if (VasWaypointQueue.Count != 0)
            {
                Waypoint aux = (Waypoint)VasWaypointQueue[0];
                VasWaypointQueue.RemoveAt(0);
              
                if (download > 0)
                {
                    download--;
                }
                head--;
                tail--;
                return aux;
            }
            else
                return null;

        }

        /// <summary>
        /// return the waypoint and stay
        /// </summary>
        public Waypoint GetandStay()
        {
            // Returns the next unsent item and advances download. Returns null when the queue is
            // empty or download has reached tail.
            if (VasWaypointQueue.Count != 0 && download<tail)
            {
                Waypoint aux = (Waypoint)VasWaypointQueue[download];
                download++;
                return aux;
            }
            else
                return null;

        }
        /// <summary>
        /// Delete the Waypoint in the position indicated
        /// </summary>
        public void DeleteAt(int index)
        {
            // Out-of-range indices are ignored, including -1 from searchByID.
            if (VasWaypointQueue.Count != 0 && index >= 0 && index<VasWaypointQueue.Count)
            {
                VasWaypointQueue.RemoveAt(index);
                tail--;
                if (index < head)
                {
                    head--;
                }
                // Only indices past the removed item shift. With download 3, removing index 1
                // gives download 2, still the same next item. Removing the item at download lets
                // the following one take its place.
                if (index < download)
                {
                    download--;
                }
            }
        }

        /// <summary>
        /// Clear all queue
        /// </summary>
        public void ClearAll()
        {
            VasWaypointQueue.Clear();
            download=0;
            tail=0;
            head=-1;
        }
        /// <summary>
        /// returns the item number that is beign sent
        /// </summary>
        public int getDownloadIndex()
        {
            return download;
        }

        /// <summary>
        /// returns number of waypoints pending to be sent
        /// </summary>
        public int getTailIndex()
        {

            // Resyncs tail with the real count before returning it.
            tail = VasWaypointQueue.Count;
            return tail;
        }


        /// <summary>
        /// returns  is an obsolete variable, since what appears first in the queue is the currently active waypoint.
        /// </summary>
        public int getHeadIndex()
        {
            return head;
        }

        /// <summary>
        /// Search for Waypoint based on ID
        /// </summary>
        public int searchByID(id_wp wp_id)
        {
            bool found = false;
            int i=0;
            while ((!found) && (i < VasWaypointQueue.Count))
            {
                // Returns the first match by id_wp.Equals, or -1 if there is none.
                if (wp_id.Equals( ((Waypoint)VasWaypointQueue[i]).id ))
                    found = true;
                else
                    i++;
            }
            if (found)
                return i;
            else
                return -1;
        }

        /// <summary>
        /// Remove Waypoint based on ID
        /// </summary>
        public void RemoveByID(id_wp id)
        {

            int pos = searchByID(id);
            DeleteAt(pos);
        }

        public void WPFlown(int wp_id)
        {

            // Nothing is sent once download reaches Count. It advances only when SendWP returns 1,
            // so a failed send is retried on the next call.
            if (download < VasWaypointQueue.Count && GlobalArea_VAS.getInstance().autopilot.SendWP((Waypoint)VasWaypointQueue[download]) == 1)
            {
                download++;
            }
            else
            {
                
            }
            
        }

        //Waits 5 seconds and then clears the flight plan
        public void CleanFPfunction() {

            // Blocks the calling thread for 5 s. threadActive turns false only after the clear.
            Thread.Sleep(5000);
            ClearAll();
            Console.WriteLine("Time elapsed. FP Cleared");
            threadActive = false;
        }

    }

   

}
