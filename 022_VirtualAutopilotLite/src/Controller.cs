/*
 * Runs a delayed flight-plan clear. CFPlan starts a 10 ms tick timer and a 10 s timer, and if the
 * long timer fires before any new plan waypoint arrives, the next tick empties fpmqueue in
 * GlobalArea_VAS. WPAdministrator.AddWP sets StillClearFP to false while TimerActive is true,
 * which cancels the clear. CurrentInfoWP holds the id of the current waypoint, starting at id_ref
 * 999, which Publisher.CurrentWaypoint treats as nothing to publish.
 */
using System;
using System.Threading;
using VirtualAutopilotInterface;

namespace VirtualAutopilotLite
{
    public class CFPlan
    {
        private System.Timers.Timer ticks = new System.Timers.Timer(10);
        private System.Timers.Timer timeToCleanElapsed = new System.Timers.Timer(10000);
        public bool TimerActive = false;
        public bool StillClearFP = true;
        public CFPlan()
        {
           
        }
        /// <summary>
        /// Both flags must be true before the timers start, or the first tick takes a stop branch.
        /// </summary>
        public void Start_Counter()
        {
            StillClearFP = true;
            TimerActive = true;
            timeToCleanElapsed.Elapsed += new System.Timers.ElapsedEventHandler (timeToCleanElapsed_Elapsed);
            ticks.Elapsed += new System.Timers.ElapsedEventHandler (ticks_Elapsed);
            timeToCleanElapsed.Start();
            ticks.Start();
        }

        private void ticks_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Elapsed handlers of System.Timers.Timer run on thread-pool threads, so these flags
            // are read here while timeToCleanElapsed_Elapsed and AddWP write them from other
            // threads.
            if (StillClearFP&&TimerActive)//Still counting to 10 second to clean and still clean
            {
                Console.WriteLine("FPCLEAR ADMINISTRATOR : TICK");
                ticks.Start();
            }

            else if (StillClearFP && !TimerActive)//Reached 10 seconds and still clean. Time to clean and block acceptance of new ones.
            {
                ticks.Stop();
                timeToCleanElapsed.Stop();
                StillClearFP = false;
                TimerActive = false;
                // The clear waits for the first tick after the 10 s timer fires, so it happens up
                // to about 10 ms after the timeout.
                GlobalArea_VAS.getInstance().fpmqueue.ClearAll();
                Console.WriteLine("FPCLEAR ADMINISTRATOR : FP ERASED");
            }
            else if (!StillClearFP)//Something else was received before cleaning.
            {                
                ticks.Stop();
                timeToCleanElapsed.Stop();
                TimerActive = false;
                StillClearFP = false;            
                Console.WriteLine("FPCLEAR ADMINISTRATOR : WP RECIEVED. DO WHATEVER");
            }
        }

        private void timeToCleanElapsed_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            TimerActive = false;
            Console.WriteLine("FPCLEAR ADMINISTRATOR : Time Elapsed 10 secons Passed");
        }
    }

    internal class CurrentInfoWP
    {
        public USAL.id_wp wp_id;

        public CurrentInfoWP()
        {
            wp_id = new USAL.id_wp ();
            wp_id.id_ref = 999;
        }

        public void ActualizeIdWP(USAL.id_wp wp_id)
        {
  

        }


    }
   
}
