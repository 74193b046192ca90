/*
 * Handles waypoint bookkeeping for the VAS and a delayed clear of the flight-plan queue.
 * WPAdministrator sorts each waypoint by its id: mission waypoints have an empty leg and stage and
 * go to fmwarray; reserved waypoints match ID_reserved's leg and stage, and the hold ones go to
 * HOLDqueue; all others are flight-plan waypoints in fpmqueue. Each change is mirrored in
 * VasConsole and vasArray. CFPlan waits ten seconds after Start_Counter, then empties fpmqueue
 * unless AddWP has added a flight-plan waypoint meanwhile, which cancels the clear.
 */
using System;
using System.Collections.Generic;
using System.Text;
using USAL;
using Marea.Proprietary.AP04GCS02;

namespace VirtualAutopilot
{
    /// <summary>
    /// Create returns the byte of create_Id1 followed by that of create_Id2, giving { 0xAA, 0x06 }.
    /// The helpers also store their arrays in id1 and id2, so those fields stay null until Create
    /// has run.
    /// </summary>
    class WHERE_TO
    {
        public byte[] id1;
        public byte[] id2;

        public WHERE_TO()
        {}

        public byte[] Create()
        {
           
            byte[] array = new byte[create_Id1().Length + create_Id2().Length];

            int Aux_Index = 0;
            for (int i = 0; i < create_Id1().Length; i++)
                array[Aux_Index++] = create_Id1()[i];
            for (int i = 0; i < create_Id2().Length; i++)
                array[Aux_Index++] = create_Id2()[i];
            return array;
        }
        private byte[] create_Id1()
        {
            byte[] Array = new byte[1] { 0xAA };
            id1 = Array;
            return Array;
        }
        private byte[] create_Id2()
        {
            byte[] Array = new byte[1] { 0x06 };
            id2 = Array;
            return Array;
        }
    }
   

    

    /// <summary>
    /// The two timers run their handlers on thread-pool threads and interact only through
    /// TimerActive and StillClearFP, which WPAdministrator.AddWP also writes.
    /// </summary>
    public class CFPlan
    {
        
        /// <summary>
        /// Polls the two flags every 10 ms.
        /// </summary>
        private System.Timers.Timer ticks = new System.Timers.Timer(10);
        /// <summary>
        /// Fires after 10 s to end the period in which a new waypoint can still cancel the clear.
        /// </summary>
        private System.Timers.Timer timeToCleanElapsed = new System.Timers.Timer(10000);
        public bool TimerActive = false;
        public bool StillClearFP = true;

        public CFPlan()
        { 
        }

        /// <summary>
        /// Arms the clear: sets both flags true, subscribes both handlers and starts both timers.
        /// </summary>
        public void Start_Counter()
        {
            StillClearFP = true;
            TimerActive = true;
            timeToCleanElapsed.Elapsed += timeToCleanElapsed_Elapsed;
            ticks.Elapsed += ticks_Elapsed;
            timeToCleanElapsed.Start();
            ticks.Start();
        }

        /// <summary>
        /// Each tick has three outcomes. While still waiting, it only logs; once the timeout has
        /// passed with no new waypoint, it stops both timers and empties fpmqueue; once a waypoint
        /// has arrived, it stops both timers and keeps the queue. Example: started at 0 s with no
        /// waypoint, TimerActive drops at 10 s and the next tick, about 10 ms later, clears the
        /// queue; a waypoint at 3 s instead stops everything on the next tick.
        /// </summary>
        void ticks_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (StillClearFP && TimerActive)
            {
                System.Console.WriteLine("FPCLEAR ADMINISTRATOR : TICK");
                ticks.Start();
            }

            else if (StillClearFP && !TimerActive)
            {
                // Timers and flags are reset before the queue is emptied, so any tick already
                // queued takes the last branch and does not clear again.
                ticks.Stop();
                timeToCleanElapsed.Stop();
                StillClearFP = false;
                TimerActive = false;
                GlobalArea_VAS.getInstance().fpmqueue.ClearAll();
                System.Console.WriteLine("FPCLEAR ADMINISTRATOR : FP ERASED");

            }

            else if (!StillClearFP)
            {
                ticks.Stop();
                timeToCleanElapsed.Stop();
                TimerActive = false;
                StillClearFP = false;
                System.Console.WriteLine("FPCLEAR ADMINISTRATOR : WP RECIEVED. DO WHATEVER");
            }

        }
        void timeToCleanElapsed_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            TimerActive = false;
            System.Console.WriteLine("FPCLEAR ADMINISTRATOR : Time Elapsed 10 secons Passed");
        }
    }
    class WPAdministrator
    {
        /// <summary>
        /// Supplies the id_ref ranges that mark reserved waypoints as hold or landing-pattern ones.
        /// </summary>
        WpReservedIntervals Intervals = new WpReservedIntervals();
       
        public WPAdministrator()
        { }

   

        /// <summary>
        /// True when a waypoint with the same id is already stored. Mission ids are looked up in
        /// fmwarray and all other ids in fpmqueue, where -1 from searchByID means absent.
        /// </summary>
        public bool CheckifRepeated(USAL.Waypoint wp)
        {
            GlobalArea_VAS globalArea_VAS = GlobalArea_VAS.getInstance();
            if (wp.id.id_leg == "" && wp.id.id_stage == "")
            { 
                if (globalArea_VAS.fmwarray.searchByID(wp.id) == -1) //check current waypoints not executed yet
                    return false;
                else return true;
            }

            else
            {
                if (globalArea_VAS.fpmqueue.searchByID(wp.id) == -1) //check current waypoints not executed yet
                    return false;
                else return true;

            }
            
        }

        /// <summary>
        /// vasArray.Add_wp runs after whichever branch was taken, including for a reserved waypoint
        /// that matched no range.
        /// </summary>
        public void AddWP(USAL.Waypoint wp)
        {
            GlobalArea_VAS globalArea_VAS = GlobalArea_VAS.getInstance();
            if (wp.id.id_leg == "" && wp.id.id_stage == "")
            {
                
                // The UInt16 key is read from the first two bytes of id_ref's BitConverter form,
                // which on a little-endian machine keeps the low 16 bits; for a 32-bit id_ref of
                // 70000 (0x11170) the key is 4464 (0x1170).
                byte[] id_ref_Array = System.BitConverter.GetBytes(wp.id.id_ref);
                UInt16 id_ref_UInt16 = System.BitConverter.ToUInt16(id_ref_Array, 0);

                globalArea_VAS.fmwarray.Add_Waypoint_AT(wp, id_ref_UInt16);//add MISSION WAYPOINT
                
                globalArea_VAS.VasConsole.FMWA_Add_waypoint(wp);
            }

            else if (wp.id.id_leg == globalArea_VAS.ID_reserved.id_leg && wp.id.id_stage == globalArea_VAS.ID_reserved.id_stage)
            {
                // Hold ids lie in the half-open range from HOLDmin up to HOLDmax, so HOLDmax
                // itself is not a hold id.
                if (wp.id.id_ref >= Intervals.HOLDmin && wp.id.id_ref < Intervals.HOLDmax)
                {
                    globalArea_VAS.HOLDqueue.Add_Waypoint(wp);//Add HOLD WAYPOINT
                    globalArea_VAS.VasConsole.HOLDWA_Add_waypoint(wp);
                }

                if (globalArea_VAS.ID_reserved.id_ref >= Intervals.LANDPTRNmin && globalArea_VAS.ID_reserved.id_ref < Intervals.LANDPTRNmax)
                { 
                    
                }


            }
            else 
            {
                // A flight-plan waypoint that arrives while the clear timer runs cancels the
                // pending clear of fpmqueue; CFPlan's next tick then stops its timers.
                if (globalArea_VAS.CFPlanAdmin.TimerActive)
                    globalArea_VAS.CFPlanAdmin.StillClearFP = false;

                globalArea_VAS.fpmqueue.Add(wp);//add current waypoints
                globalArea_VAS.VasConsole.FPMWQ_Add_waypoint(wp);
            }
            
            //add wp to the widget list
            globalArea_VAS.vasArray.Add_wp();
        }
        /// <summary>
        /// Empties the flight-plan queue, its console view and vasArray, then asks the autopilot to
        /// clear its own waypoints; fmwarray and HOLDqueue are not touched.
        /// </summary>
        public void ClearWPs(int flag)
        {
            GlobalArea_VAS globalArea_VAS = GlobalArea_VAS.getInstance();
            //clear the WPQueue
            globalArea_VAS.fpmqueue.ClearAll();
            globalArea_VAS.VasConsole.FPMWQ_ClearAllQueue(); //empty the queue in the console
           
            // clear the wp List of VAS
            globalArea_VAS.vasArray.Clear_All();
            //clears all the waypoints of the autopilot
            globalArea_VAS.autopilot.ClearAllWP();
        }

        /// <summary>
        /// Mission ids (empty leg and stage) are removed from fmwarray and all others from
        /// fpmqueue, each with its console entry; vasArray is updated in both cases.
        /// </summary>
        public void DiscardWp(USAL.id_wp wpid)
        {
            GlobalArea_VAS globalArea_VAS = GlobalArea_VAS.getInstance();

            if (wpid.id_leg == "" && wpid.id_stage == "")//Mission waypoint
            {
                globalArea_VAS.fmwarray.RemoveByID(wpid);
                globalArea_VAS.VasConsole.FMWA_Erase_waypoint(wpid);
            }
            else //current waypoint
            {
                globalArea_VAS.fpmqueue.RemoveByID(wpid);
                globalArea_VAS.VasConsole.FPMWQ_Erase_waypoint(wpid);
            }
            
            // clear the wp List of VAS
            globalArea_VAS.vasArray.Discard_wp(wpid);
        }
        
    }
}
