using System;
using System.Collections.Generic;
using USAL;

namespace VirtualAutopilotLite
{
    /// <summary>
    /// This class works as a Data Base for Waypoints.
    /// </summary>
    class VasArray
    {
        #region Declaration

        /// <summary>
        /// An Array to hold data from waypoints. Size is 3!
        /// </summary>
        private Waypoint[] Queue;

        /// <summary>
        /// The responsible for accessing QueueAdmin.
        /// </summary>
        private QueueAdministrator QueueAdmin = new QueueAdministrator();

        /// <summary>
        /// Only Remove_wp uses this; Discard_wp leaves the administrator untouched.
        /// </summary>
        private WPAdministrator wpadmin = new WPAdministrator();

        public bool IsFull;

        private int WP_count = 0;

        #endregion

        #region Constructor

        /// <summary>
        /// There is not much to do here.
        /// </summary>
        public VasArray()
        {
            // Three slots, null meaning free. The literal 3 in Add_wp must change with this size.
            Queue = new Waypoint[3];

            IsFull = false;

            WP_count = 0;
            for (int i = 0; i < Queue.Length; i++)
            {
                Queue[i] = null;
            }

        }

        #endregion

        #region WP Manipulate

        /// <summary>
        /// Clone one waypoint with the information of another.
        /// </summary>
        /// <param name="inwp">The waypoint to be cloned.</param>
        /// <param name="outwp">The new waypoint.</param>
        private void CloneWP(Waypoint inwp, out Waypoint outwp)
        {
            // Builds a new object, so the queue never holds the instance QueueAdmin returned. A
            // field added to Waypoint is not copied unless listed here.
            outwp = new Waypoint();
            
            outwp.altitude = inwp.altitude;
            outwp.id = inwp.id;
            outwp.latitude = inwp.latitude;
            outwp.longitude = inwp.longitude;
            outwp.speed = inwp.speed;
        }

        /// <summary>
        /// Method to add a waypoint taken from QueueAdmin.
        /// </summary>
        public void Add_wp()
        {
            // With no free slot QueueAdmin is not asked, so no waypoint is taken from it.
            int position = Ask_first_empty();

            if (position != -1)
            {
                Waypoint newWP = QueueAdmin.GetValidWp();

                // Null means nothing is available; count and IsFull stay unchanged.
                if (newWP != null)
                {
                    Waypoint wp = new Waypoint();
                    CloneWP(newWP, out wp);

                    Queue[position] = wp;

                    GlobalArea_VAS.getInstance().autopilot.SendWP(wp);

                    WP_count++;

                    if (WP_count == 3)
                        IsFull = true;
                    else
                        IsFull = false;
                }
            }
        }

        /// <summary>
        /// Method to remove a waypoint taken from QueueAdmin.
        /// </summary>

        public void Remove_wp(id_wp id)
        {
            // Unlike Discard_wp, this also tells the waypoint administrator to discard the id.
            int position = SearchWPPosition_ByID(id);

            if (position != -1)
            {
                Queue[position] = null;
                WP_count--;
                IsFull = false;       

                GlobalArea_VAS.getInstance().autopilot.RemoveWP(id);

                wpadmin.DiscardWp(id);                
            }

            // A refill is attempted even when the id was not in the queue.
            Add_wp();
        }

        public void Discard_wp(id_wp id)
        {
            int position = SearchWPPosition_ByID(id);

            if (position != -1)
            {
                Queue[position] = null;
                WP_count--;
                IsFull = false;

                GlobalArea_VAS.getInstance().autopilot.RemoveWP(id);
            }

            Add_wp();
        }

        /// <summary>
        /// Method to search the queue for a especific waypoint.
        /// It uses waypoint id to make this comparison.
        /// </summary>
        /// <param name="id">WP id.</param>
        /// <returns>The position of the waypoint or -1 if it is not found.</returns>
        private int SearchWPPosition_ByID(id_wp id)
        {
            bool find = false, end = false;
            int index = 0;

            // Skips empty slots and returns the first slot whose id is equal.
            while (!find && !end)
            {
                if (Queue[index] != null)
                {
                    if (Queue[index].id.Equals(id))
                        find = true;
                    else
                        index++;
                }
                else
                    index++;

                if (index == Queue.Length)
                    end = true;
            }

            if (find)
                return index;
            else
                return -1;
        }

        /// <summary>
        /// Method to check the empty position to store WP.
        /// </summary>
        /// <returns>The position of first empty or -1 if the queue is full.</returns>
        public int Ask_first_empty()
        {
            bool find = false, end = false;
            int index = 0;

            while (!find && !end)
            {
                // Returns the lowest free index, so slots refill from 0 upward after removals.
                if (Queue[index] == null)
                    find = true;
                else
                    index++;

                if (index == Queue.Length)
                    end = true;
            }

            if (find)
                return index;
            else
                return -1;
        }

        internal void Remove_wpRemove_wp(id_wp wpid)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Method to completed clean the queue.
        /// </summary>
        public void Clear_All()
        {
            IsFull = false;
            WP_count = 0;

            for (int i = 0; i < Queue.Length; i++)
            {
                if (Queue[i] != null)
                {
                    GlobalArea_VAS.getInstance().autopilot.RemoveWP(Queue[i].id);
                    Queue[i] = null;
                }
            }
        }

        #endregion
    }
}
