using System;
using System.Linq;
using System.Threading;
using System.Reflection;
using FlightPlan;
using System.Collections.Generic;
using log4net;

namespace FPManager
{
    /// <summary>
    /// Keeps a sent queue of waypoints already handed to the autopilot, and a consumer thread that
    /// tops it up from the generator until SENT_WINDOW real waypoints are outstanding. Plan
    /// updates, condition results, jumps and skips first put the consumer in Standby, then rework
    /// both queues under the sent queue lock.
    /// </summary>
    public class Controller
    {
        // Log 'data member'
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        // Change this property in order to change the number or waypoints the flightplan manager sends ahead.
        // By default it sends 20 waypoints ahead of the vas waypoint,
        public int SENT_WINDOW = 20;

        // Holds de wp generator in use. Is initialized in the Controller constructor and it must not be changed once it's been initialized.
        private static WpGenerator wp_generator;
        // Gets the generator that is asynchronously generating the waypoints. ReadOnly property
        public WpGenerator WpGenerator { get { return wp_generator; } }

        // Arbitrarily defines an order for the 'petitions' array below.
        // This two codes are constant and hence harcoded in the logic.
        private static int PETITION_PAUSE = 3;
        /// <summary>
        /// These are State values (Paused = 3, Standby = 4) used as indices into petitions, so
        /// reordering the State enum changes which counter is read.
        /// </summary>
        private static int PETITION_STANDBY = 4;
        
        // Prevents race conditions on state and petitions.
        private object state_lock = new object();

        // Event wait handles. To avoid race conditions 
        // These are used to tell when the consumer has processed the petition.
        private EventWaitHandle pause_pet_wh = new AutoResetEvent(false);
        /// <summary>
        /// AutoResetEvent releases one waiter per Set, so each Pause() or Standby() call is paired
        /// with one pass of the consumer loop.
        /// </summary>
        private EventWaitHandle standby_pet_wh = new AutoResetEvent(false);

        // Queue into wich waypoints are inserted as they are sent to the autopilot. 
        private Utils.BlockingQueue<LiveWaypoint> sent_queue;

        // Event wait handle to prevent the consumer from running when it's in the PAUSED state.
        private EventWaitHandle consumer_wh = new AutoResetEvent(false);

        // Thread dedicated to consume waypoints from generator and send them to the autopilot.
        private Thread consumer;

        // Exposes the current leg.
        public FlightPlan.Leg CurrentLeg
        {
            get
            {
                // Null when the sent queue holds only deleted or fake waypoints, or is empty.
                FlightPlan.Leg l = null;
                LiveWaypoint lWp = Peek();
                if (lWp != null)
                    l = lWp.Waypoint.leg;
                return l;
            }
        }

        // Exposes instance id of current leg.
        public string CurrentLegInstId
        {
            get
            {
                string instId = null;
                LiveWaypoint lWp = Peek();
                if (lWp != null)
                    instId = lWp.LegInstanceId;
                return instId;
            }
        }

        // Contains last waypoint flown and deleted form sent queue.
        private LiveWaypoint lastFlown;

        // Possible controller states.
        public enum State : int { Uninitialized, Ready, Auto, Paused, Standby, Done };
        
        // Holds the state of the controller. Externally initialized to UNITIALIZED.
        private State state = State.Uninitialized;

        // Holds number of petitions of each kind queued by the producer.
        // The indices point to the code in the enum States.
        private int[] petitions = new int[5];

        /// <summary>
        /// Only the setter takes state_lock; SetFlightPlan and Start read or write the field
        /// directly.
        /// </summary>
        public State CurrentState {
            get { return state; }
            private set { 
                lock (state_lock) {
                    if (value != state)
                        log.InfoFormat("state changed to {0}", value); 
                    state = value; 
                } 
            }
        }

        // Signatures for the delegate functions.
        public delegate void SendWaypointDelegate(FlightPlan.Waypoint wp, string leg_id); 
        public delegate void ClearVASDelegate();

        // Delegate functions that are initialized externally after the constructor call.
        public SendWaypointDelegate SendWaypoint;
        public ClearVASDelegate ClearVAS;

        /// <summary>
        /// Constructor
        /// </summary>
        public Controller()
        {
            // The generator is static, so building a second Controller replaces the generator used
            // by every instance.
            Controller.wp_generator = new WpGenerator();
            sent_queue = new Utils.BlockingQueue<LiveWaypoint>();
        }

        /// <summary>
        /// Constructor.
        /// Specifies a custom number waypoints to be sent ahead.
        /// This number is used in the producer to control how many waypoints have been sent to the autopilot.
        /// </summary>
        public Controller(int sentWindow)
        {
            Controller.wp_generator = new WpGenerator();
            sent_queue = new Utils.BlockingQueue<LiveWaypoint>();
            SENT_WINDOW = sentWindow;
        }

        /// <summary>
        /// Sets the flight plan to be processed.
        /// </summary>
        /// <param name="fpstr"></param>
        public void SetFlightPlan(string fpstr, FlightData initialFD)
        {
            // Parsing and Check run before the generator is touched, so a plan that throws here
            // leaves the previous plan and state in place.
            FlightPlan.XMLFPParser parser = new FlightPlan.XMLFPParser();
            parser.SetContent(fpstr);

            FlightPlan.FlightPlan fp = parser.Parse();
            fp.Check();

            wp_generator.SetFlightPlan(fp, initialFD);
            // Start() acts only from Ready, so a plan has to be set before waypoints can flow.
            state = State.Ready;
        }

        // Returns the count of true waypoints in sent queue.
        private int SentQEffectiveCount()
        {
            // Fake and deleted entries stay in the queue but do not count toward SENT_WINDOW.
            int count = 0;
            sent_queue.AcquireLock();
            try
            {
                foreach (LiveWaypoint i in sent_queue)
                    if (!i.Deleted && !i.IsFake)
                        count++;
            }
            finally
            {
                sent_queue.ReleaseLock();
            }
            
            return count;
        }

        /// <summary>
        /// Proccess of the waypoint consumer.
        /// </summary>
        private void RunConsumer()
        {
            // Implementation:
            // The consumer and the producer use different locks. 
            // Consumer has a lock over the entire body of the loop (except for the calls to the delegates) to guarantee the synchronization of tasks.
            // Operations with the locks are performed in the following orden: Petition checking > Task > Sync.

            // Counter of the number of times the consumer performs a similar task.
            int race_protec_count = 0; 
            // With 20 the consumer sleeps 100 ms once every 20 passes through Auto, including
            // passes where the window is full or the generator returns null.
            const int RACE_PROTEC_MAX = 20; // specifies when the consumer should give chance to another task.
            
            while (CurrentState != State.Done)
            {
                // Count of petitions must be an atomic operation.
                lock (state_lock)
                {
                    if (state == State.Done)
                    {
                        // A Standby() or Pause() still waiting is let go before the consumer ends.
                        if (petitions[PETITION_STANDBY] > 0) standby_pet_wh.Set();
                        if (petitions[PETITION_PAUSE] > 0) pause_pet_wh.Set();
                        break;
                    }
                    // Standby is checked before pause, so when both are pending Standby is served
                    // first and the pause waits for a later pass.
                    if(petitions[PETITION_STANDBY] + petitions[PETITION_PAUSE] > 0)
                        log.DebugFormat("petitions {0} standby, {1} paused.", petitions[PETITION_STANDBY], petitions[PETITION_PAUSE]);

                    // Process queued petitions. 
                    if (petitions[PETITION_STANDBY] > 0)
                    {
                        // The setter takes state_lock again; this works because Monitor locks are
                        // reentrant.
                        CurrentState = State.Standby;
                        standby_pet_wh.Set();
                    }
                    else if (petitions[PETITION_PAUSE] > 0)
                    {
                        CurrentState = State.Paused;
                        pause_pet_wh.Set();
                    }
                    else if (state != State.Done)
                        //We only go to Auto when there are no petitions to process, and Stop() has not come since the loop test
                        CurrentState =  State.Auto;
                }
                
                switch (CurrentState)
                {
                    case State.Auto:
                        {
                            // With SENT_WINDOW = 20 and 20 real waypoints outstanding nothing is
                            // fetched; fetching resumes once NotifyWpReached dequeues flown ones.
                            if (SentQEffectiveCount() < SENT_WINDOW)
                            {
                                LiveWaypoint lWp = wp_generator.GetWaypoint();
                                if (lWp != null)
                                {
                                    if (!lWp.IsFake)
                                    {
                                        FlightPlan.Waypoint wp = lWp.Waypoint;
                                        // An id is assigned only to real waypoints just before
                                        // sending; NotifyWpReached matches the autopilot's reports
                                        // against this id.
                                        wp.vas_id = WpIdManager.NewId();

                                        log.DebugFormat("sending waypoint {0} from leg {1}.", wp.vas_id, lWp.LegInstanceId);

                                        // Enqueued before SendWaypoint so a reached-notification
                                        // that arrives during the send already finds the waypoint.
                                        sent_queue.Enqueue(lWp);
                                        SendWaypoint(wp, lWp.LegInstanceId);
                                    }
                                    else
                                    {
                                        log.DebugFormat("Ignorig fake waypoint from leg {0}", lWp.LegInstanceId);
                                        // Fake waypoints go into the sent queue without being
                                        // sent, so the queue keeps the generator's sequence, and
                                        // their Context, for later searches.
                                        sent_queue.Enqueue(lWp);
                                    }
                                }
                            }
                            
                            // every 20 times it makes a step, gives a chance to the producer to run otherwise it enters a deadlock.
                            race_protec_count = ++race_protec_count % RACE_PROTEC_MAX;
                            if (race_protec_count == 0)
                                Thread.Sleep(100);

                            break;
                        }
                    
                    case State.Paused:
                        {
                            // The petition is consumed before blocking; the next loop pass returns
                            // to Auto unless more petitions are pending.
                            lock (state_lock)
                                petitions[PETITION_PAUSE]--;

                            // Blocks until Resume(). A Resume() that came before this wait is held
                            // by the event, so the wait returns at once.
                            consumer_wh.WaitOne();
                            break;
                        }
                    
                    case State.Standby:
                        {
                            lock (state_lock)
                                petitions[PETITION_STANDBY]--;

                            log.DebugFormat("Consumer is honoring Standby petition.");
                            
                            consumer_wh.WaitOne();
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Starts the consumer to start sending waypoints to the autopilot.
        /// </summary>
        public void Start()
        {
            if (state == State.Ready)
            {
                wp_generator.Start();
                CurrentState = State.Auto;
                
                consumer = new Thread(this.RunConsumer);
                consumer.Start();
            }
        }

        /// <summary>
        /// Attempts to pause the consumer. 
        /// This method won't return until the consumer process the pause petition.
        /// </summary>
        public void Pause()
        {
            // Blocks the caller until the consumer reaches the top of its loop, which can take up
            // to a full Auto pass including a SendWaypoint call.
            lock(state_lock)
                // Enter a pause petition.
                petitions[PETITION_PAUSE]++;

            // Waits until the consumer process the petitions.
            pause_pet_wh.WaitOne();
        }

        /// <summary>
        /// Attempts to pause the consumer. 
        /// This method won't return until the consumer process the standby petition.
        /// </summary>
        public void Standby()
        {
            // Before Start() there is no consumer to honor the petition.
            if (consumer == null)
                return;

            // Callers take sent_queue's lock only after this returns, because the consumer needs
            // that lock to get back to the petition check.
            lock (state_lock)
                // Enter a standby petition
                petitions[PETITION_STANDBY]++;
            
            // Waits until the consumer processes all petitions.
            standby_pet_wh.WaitOne();
        }

        /// <summary>
        /// Resumes the consumer after it has been paused.
        /// </summary>
        public void Resume()
        {
            if (consumer == null)
                return;
            log.DebugFormat("Resuming consumer");
            // Wakes the consumer whether it was paused or in Standby; if it is running, the signal
            // is kept and consumed by the next wait.
            consumer_wh.Set();
        }

        /// <summary>
        /// Stops the waypoint controller.
        /// </summary>
        public void Stop()
        {
            // The consumer sees Done only at the top of its loop, so a consumer blocked in Paused
            // or Standby keeps waiting until Resume().
            CurrentState = State.Done;
            wp_generator.Stop();
        }

        // Returns the current but not dequeues it. 
        // It asumes that queue items are never dequeued by other threads.
        private LiveWaypoint Peek()
        {
            // Returns the first entry that is neither deleted nor fake. Null on an empty queue or
            // when every entry is deleted or fake.
            LiveWaypoint w = null;

            // The same thread may already hold this lock, as NotifyWpReached and SkipLeg do when
            // they call Peek.
            sent_queue.AcquireLock();
            try
            {
                int i = 0;
                
                try
                {
                    bool got = false;
                    while (!got && i < sent_queue.Count)
                    {
                        // Do not return deleted waypoints
                        w = sent_queue.Get(i);
                        if (w.Deleted)
                            log.InfoFormat("peek ignores deleted waypoint ({0}/{1})", w.Waypoint.vas_id, w.LegInstanceId);
                        else if (w.IsFake)
                            log.InfoFormat("peek ignores fake waypoint ({0}/{1})", w.Waypoint.vas_id, w.LegInstanceId);
                        else
                            got = true;

                        if (!got)
                            i++;
                    }
                    
                    if(!got)
                        w = null;
                }
                catch(InvalidOperationException)
                {
                    log.WarnFormat("Index out of range in call to Peek().");
                }
            }
            finally
            {
                sent_queue.ReleaseLock();
            }

            return w;
        }

        /// <summary>
        /// Called by the FlightPlanManager to flag a waypoint as deleted.
        /// Waypoint is flaged, no removed, because the generator may ask for its corresponding leg.
        /// </summary>
        public void DeleteWaypoint(FlightPlan.Waypoint wp)
        {
            sent_queue.AcquireLock();
            try
            {
                foreach (LiveWaypoint item in sent_queue)
                {
                    if (object.ReferenceEquals(item.Waypoint, wp))
                    {
                        log.DebugFormat("Marking waypoint ({0}/{1}) as deleted.", item.Waypoint.vas_id, item.LegInstanceId);
                        item.MarkAsDeleted();
                        break;
                    }
                }
            }
            finally
            {
                sent_queue.ReleaseLock();
            }
        }

        /// <summary>
        /// Callback function to be called by the main component when VAS informs the arrival to a certain waypoint.
        /// This calls removes the waypoints behind nextwp from the queue.
        /// </summary>
        public bool NotifyWpReached(int nextwp)
        {
            bool found = false;
            log.DebugFormat("VAS notification: now heading to waypoint {0}", nextwp);
            sent_queue.AcquireLock();
            try
            {
                // A non-null Peek means at least one real waypoint is outstanding; otherwise
                // nothing is dequeued and false is returned.
                if (Peek() != null)
                {
                    // Searches nextwp in queue.
                    found = false;
                    foreach (LiveWaypoint item in sent_queue)
                    {
                        if (item.Waypoint.vas_id == nextwp)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (found)
                    {
                        // Cut until reaching nextwp.
                        LiveWaypoint curr = sent_queue.Peek();
                        // Safe only because nextwp was found above, so the loop stops before the
                        // queue empties. Deleted and fake entries ahead of it are dropped too, but
                        // only real ones update lastFlown.
                        while (curr.Waypoint.vas_id != nextwp)
                        {
                            LiveWaypoint flown = sent_queue.Dequeue();
                            if (flown.Deleted)
                                log.InfoFormat("removing deleted waypoint ({0}/{1}) from sent queue", flown.Waypoint.vas_id, flown.LegInstanceId);
                            else if (flown.IsFake)
                                log.InfoFormat("removing fake waypoint ({0}/{1}) from sent queue", flown.Waypoint.vas_id, flown.LegInstanceId);
                            else
                            {
                                lastFlown = flown;
                                log.InfoFormat("removing flown waypoint ({0}/{1}) from sent queue.", flown.Waypoint.vas_id, flown.LegInstanceId);
                            }

                            curr = sent_queue.Peek();
                        }
                        found = true;
                    }
                    else
                    {
                        log.ErrorFormat("{0} waypoint not found in sent_queue.", nextwp);
                    }
                }
                else
                {
                    log.ErrorFormat("Queue is empty! VAS should fly holding pattern!");
                }
            }
            finally 
            {
                sent_queue.ReleaseLock();
            }

            return found;
        }

        // Checks if leg is contained in changed. The Id must match.
        private FlightPlan.Leg InArray(FlightPlan.Leg[] changed, FlightPlan.Leg leg)
        {
            foreach (FlightPlan.Leg l in changed)
                if (l.CompareIds(leg))
                    return l;

            return null;
        }

        // Finds the oldest modified leg in the sent_queue.
        // Do NOT sent queue lock inside of apdate the process.
        private bool FindOldestInvalid(FlightPlan.Leg[] changed, out FlightPlan.Leg invLeg, out Context context) 
        {
            invLeg = null;
            context = null;

            string s = "";
            foreach (FlightPlan.Leg x in changed)
            {
                if (s == "")
                    s += x.id;
                else
                    s += ", " + x.id;
            }
            log.DebugFormat("Looking for legs {0} in sent queue.", s);

            if (sent_queue.Count > 0)
            {
                log.DebugFormat("Current leg {0} instance, being flown,is not modified.", this.CurrentLegInstId);
                foreach (LiveWaypoint lWp in sent_queue)
                {
                    // Waypoints of the leg instance being flown are skipped, so the current leg is
                    // never picked as the restart point from the sent queue.
                    if (!lWp.Deleted && lWp.LegInstanceId != this.CurrentLegInstId)
                    {
                        FlightPlan.Leg precalc_leg = InArray(changed, lWp.Waypoint.leg);
                        if (precalc_leg != null)
                        {
                            invLeg = precalc_leg;
                            context = lWp.Context;
                            break;
                        }
                    }
                }
            }

            // The sent queue is searched first because its entries come earlier in the sequence;
            // the generator is asked only if nothing there matches.
            return (invLeg != null) ? true : wp_generator.FindOldestInvalid(this.CurrentLegInstId, changed, out invLeg, out context);
        }

        // Both queues are cleared e.i. all waypoints from invalid context onwards are dropped from both queues.
        // If current is invalid all waypoints are flagged as deleted.
        // It uses the generator's flight plan to reset the dynamic properties in the flight plan, specifically the current leg set in Context and in the sequences that have appeared in the current flight plan.
        private void ClearQueues(FlightPlan.Leg invalid, Context context)
        {
            // Once the first match is found, that waypoint and every later one in the queue are
            // marked deleted. Waypoints before it give lastWp, the point the generator continues
            // from.
            bool invIsCurrentLeg = false;
            FlightPlan.Waypoint lastWp = null;
            foreach (LiveWaypoint lWp in sent_queue)
            {
                if (!lWp.Deleted && !invIsCurrentLeg)
                    invIsCurrentLeg = invalid.CompareIds(lWp.Waypoint.leg) && lWp.Context == context;

                if (invIsCurrentLeg)
                {
                    log.DebugFormat("Deleting waypoint ({0}) from leg {1}", lWp.Waypoint.vas_id, lWp.LegInstanceId);
                    lWp.MarkAsDeleted();
                }
                else if(!lWp.Deleted && !lWp.IsFake)
                    lastWp = lWp.Waypoint;
            }

            // If everything left was invalidated, the last flown waypoint is used as the
            // continuation point; lastWp stays null when nothing has been flown yet.
            if(lastWp == null && lastFlown != null)
                lastWp = lastFlown.Waypoint;

            // Clears the generator queue.
            if(invIsCurrentLeg)
                wp_generator.ClearQueue(lastWp);
            else
                wp_generator.ClearQueue(invalid, context, lastWp);
        }

        // It sends the entire sent_queue to the autopilot, except for deleted waypoints.
        private void Resend()
        {
            foreach (LiveWaypoint lWp in sent_queue)
            {
                if (!lWp.Deleted && !lWp.IsFake)
                {
                    FlightPlan.Waypoint wp = lWp.Waypoint;
                    log.DebugFormat("resending waypoint {0} from leg {1}.", lWp.Waypoint.vas_id, lWp.LegInstanceId);
                    SendWaypoint(wp, lWp.LegInstanceId);
                }
            }
        }

        // Resets the producer to start after queues synchronization and flight plan update.
        void ResumeAfterUpdate(FlightPlan.Leg[] changed_legs)
        {
            // A null value means the update threw before it returned its list of changed legs, so
            // the queues are left alone and both threads only resume.
            if (changed_legs == null)
            {
                wp_generator.Resume();
                Resume();
            }
            else
            {
                FlightPlan.Leg invalid_leg = null;
                sent_queue.AcquireLock();
                
                Context context_of_inv;
                try
                {
                    if (FindOldestInvalid(changed_legs, out invalid_leg, out context_of_inv))
                    {
                        log.DebugFormat("Restart leg is {0}:{1}.", invalid_leg.id, context_of_inv);
                        
                        // Order matters: sent entries are marked deleted first, the autopilot's
                        // queue is cleared, then only the remaining valid waypoints are resent.
                        ClearQueues(invalid_leg, context_of_inv);
                        // inform VAS to clear its entire queue via delegate
                        ClearVAS();
                        // resend sent_queue
                        Resend();
                    }
                    else
                        log.Debug("No restart leg found.");
                }
                finally
                {
                    sent_queue.ReleaseLock();
                }
                
                // Set after the lock is released and before the generator resumes, so production
                // restarts from the invalid leg in its context.
                if(invalid_leg != null)
                    wp_generator.SetResumePoint(invalid_leg, context_of_inv);

                wp_generator.Resume();                
                Resume();
            }
        }

        /// <summary>
        /// Updates the flight plan in use by the controller.
        /// </summary>
        /// <param name="s"></param>
        public void UpdateFlightPlan(string s)
        {
            log.Info("updating flight plan.");
            FlightPlan.Updater updater = new FlightPlan.Updater(s, wp_generator.FlightPlan);

            // Calculations over the plan are no used in the WaitUpdate(), but the operation is atomic.
            wp_generator.WaitUpdate();
            
            Standby();
            
            FlightPlan.Leg[] changed_legs = null;
            try
            {
                changed_legs = updater.Update();
            }
            finally
            {
                // Runs even if Update throws, so the generator and consumer are always released
                // from the pause and Standby above.
                ResumeAfterUpdate(changed_legs);
            }
        }

        /// <summary>
        /// Receives a condition id and sets its value to res.
        /// Analizes preconditions in the flight plan, since they are the only conditions that modify the flight path. 
        /// Syncs both queues (what if the current leg changes).
        /// Updates na_changed dynamic properties to its default values in the preconditions.
        /// </summary>
        /// <param name="condid"></param>
        /// <param name="res"></param>
        public void SetConditionResult(string condid, int res)
        {
            log.DebugFormat("Updating condition {0}. New value is {1}", condid, res);
            wp_generator.WaitUpdate();

            Standby();

            FlightPlan.Leg[] changed_legs = null;
            try
            {
                changed_legs = FlightPlan.Updater.UpdateCondition(condid, res, wp_generator.FlightPlan);

                // An empty array still reaches ResumeAfterUpdate, which finds no restart leg and
                // only resumes.
                if (changed_legs.Length == 0)
                    log.DebugFormat("There are no legs that contain condition {0}", condid);
                else
                {
                    string s = "Condition found in legs: ";
                    foreach (Leg l in changed_legs)
                        s += l.id + "; ";

                    log.Debug(s);
                }
            }
            finally
            {
                ResumeAfterUpdate(changed_legs);
            }
        }

        // Intended for private use only since it asumes a queue lock-unlock surrounds it.
        // It also performs the an atomic test on the queue.
        private string FindFirstDifferentThanCurrent()
        {
            string legId = null;
            sent_queue.AcquireLock();
            try
            {
                // Try sent queue first.
                log.DebugFormat("Looking for next to current leg {0} in sent queue", this.CurrentLeg.id);
                foreach (LiveWaypoint lWp in sent_queue)
                {
                    if (!lWp.Deleted && !lWp.IsFake)
                        if (lWp.Waypoint.leg.id != this.CurrentLeg.id || lWp.LegInstanceId != this.CurrentLegInstId)
                        {
                            legId = lWp.Waypoint.leg.id;
                            break;
                        }
                }

                if (legId == null)
                {
                    log.DebugFormat("Next to current leg {0} not found. Asking generator.", this.CurrentLeg.id);
                    // Not Found in sent queue. Search in generator queue.
                    legId = wp_generator.FindLegDifferentThan(this.CurrentLegInstId);
                }
                else
                    log.DebugFormat("Next to current leg {0} is {1}.", this.CurrentLeg.id, legId);
            }
            finally
            {
                sent_queue.ReleaseLock();
            }

            return legId;
        }

        /// <summary>
        /// Skips the current leg in the queue.
        /// </summary>
        public bool SkipLeg(FlightData fData)
        {
            wp_generator.WaitUpdate();
            Standby();

            sent_queue.AcquireLock();
            bool result = false;
            try
            {
                if (this.CurrentLeg == null)
                    log.Error("Current leg is null in call to SkipLeg.");
                else
                {
                    log.DebugFormat("Skipping current leg ({0})", this.CurrentLeg.id);

                    if (sent_queue.Count > 0)
                    {
                        // This value is not used; the lookup goes through CurrentLeg and
                        // FindFirstDifferentThanCurrent.
                        LiveWaypoint lWp = Peek();

                        string newLegId = FindFirstDifferentThanCurrent();
                        if (newLegId != null)
                            result = GotoLeg(newLegId, fData, false);
                    }
                }
            }
            finally
            {
                sent_queue.ReleaseLock();
                // The generator and consumer are resumed even when the current leg is null or no
                // next leg exists.
                wp_generator.Resume();
                Resume();
            }

            return result;
        }

        /// <summary>
        /// Overload for GotoLeg.
        /// </summary>
        public bool GotoLeg(string legId, FlightData fData)
        {
            return GotoLeg(legId, fData, true);
        }

        // Auxiliary method for GotoLeg. 
        private bool GotoLeg(string legId, FlightData fData, bool block_consumer)
        {
            // An unknown leg id returns false before anything is paused or locked.
            FlightPlan.Leg destination_leg = ((FlightPlan.FlightPlan)wp_generator.FlightPlan).FindLeg(legId);
            
            if (destination_leg == null)
                return false;
            else
            {
                wp_generator.WaitUpdate();

                bool found = false;
                LiveWaypoint lastLWP = null;
                LiveWaypoint lastWp = null;

                if (block_consumer)
                    Standby();
                
                sent_queue.AcquireLock();
                Context ctx = null;
                try
                {
                    foreach (LiveWaypoint lW in sent_queue)
                    {
                        // This matches on leg id only, not on instance, so the first live entry of
                        // that leg in the queue sets the context.
                        if (legId == lW.Waypoint.leg.id && !lW.Deleted)
                        {
                            ctx = lW.Context;
                            found = true;
                            // The leg in flight has no live waypoint before it: go direct from its own.
                            if (lastLWP == null)
                                lastLWP = lW;
                            break;
                        }
                        else if(!lW.Deleted && !lW.IsFake)
                            lastLWP = lW;
                    }

                    if (!found)
                    {
                        found = wp_generator.FindDestinationLeg(legId, out lastWp, out ctx);
                        if (lastWp != null)
                            lastLWP = lastWp;
                    }

                    if (!found)
                    {
                        log.Error("Could not find destination leg");
                    }
                    else
                    {
                        // Every sent waypoint is dropped, including those of the current leg. The
                        // generator then produces a direct-to path from lastLWP and the
                        // autopilot's queue is cleared.
                        foreach (LiveWaypoint lWp in sent_queue)
                        {
                            if (!lWp.Deleted) 
                                lWp.MarkAsDeleted();
                        }

                        wp_generator.GenDFGotoLeg(destination_leg, fData, lastLWP, ctx);
                        
                        ClearVAS();
                    }
                }
                finally
                {
                    sent_queue.ReleaseLock();
                    wp_generator.Resume();

                    if (block_consumer)
                        Resume();
                }

                return found;
            }
        }

        /// <summary>
        /// Exposes the queues for visualization.
        /// </summary>
        public List<LiveWaypoint> GetAllWaypoints()
        {
            List<LiveWaypoint> list = new List<LiveWaypoint>();
            wp_generator.WaitUpdate();
            Standby();
            sent_queue.AcquireLock();

            try
            {
                // The result lists sent waypoints first, then those still queued in the generator.
                // Deleted and fake ones are left out.
                list.AddRange(sent_queue.Where(x => !x.Deleted && !x.IsFake));
                list.AddRange(wp_generator.getQueue().Where(x => !x.Deleted && !x.IsFake));
            }
            finally
            {
                sent_queue.ReleaseLock();
                wp_generator.Resume();
                Resume();
            }
            
            return list;
        }
    }
}
