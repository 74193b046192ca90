/*
 * Turns a flight plan into a stream of waypoints on a background thread and hands them out through
 * a locked queue. RunGenerator walks the legs from the initial leg and asks a per-leg generator
 * for points. AddWaypoint then filters, completes and enqueues those points, while
 * lastWpFlightData tracks the last accepted point and course. When fly-by or fly-over turns are
 * not allowed, such a point waits on hold until the next point lets it be replaced or released.
 * Callers park the thread with WaitUpdate, edit the queue and resume point, then call Resume.
 * SetFlightPlan must come before Start.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Collections.Generic;
using FlightPlan;
using Utils;

namespace FPManager
{
    public class WpGenerator
    {
        /// <summary>
        /// SetFlightPlan gives Ready and the thread sets Running. WaitUpdate and
        /// NoPetitionWaitUpdate park it in AwaitingUpdate, Resume returns it to Running, and Stop
        /// gives Done.
        /// </summary>
        public enum State { Uninitialized=0, Ready, Running, AwaitingUpdate, Done };
        
        /// <summary>
        /// Shared between the generator thread that enqueues and consumers that peek, dequeue, mark
        /// or scan; multi-step scans hold its own AcquireLock/ReleaseLock.
        /// </summary>
        private BlockingQueue<LiveWaypoint> wpQueue=new BlockingQueue<LiveWaypoint>();
        
        /// <summary>
        /// Position and course of the last point accepted into the queue. Each new point is
        /// measured against it; AddWaypoint advances it and the ClearQueue overloads reset it.
        /// </summary>
        private FlightData lastWpFlightData = null;
        
        /// <summary>
        /// Signalled by the generator at the top of its loop to answer a WaitUpdate petition;
        /// pending_petition, guarded by state_lock, says one is outstanding.
        /// </summary>
        private EventWaitHandle wait_pet_wh = new AutoResetEvent(false);
        private bool pending_petition = false;
        
        /// <summary>
        /// Wakes the generator parked in AwaitingUpdate; set by Resume or Stop.
        /// </summary>
        private EventWaitHandle producer_wh = new AutoResetEvent(false);

        private static readonly log4net.ILog log =
                                log4net.LogManager.GetLogger(System.Reflection.MethodBase.
                                                             GetCurrentMethod().DeclaringType);

        private object state_lock = new object();
        private State state = State.Uninitialized;

        private Thread generator = null;

        public FlightPlan.FlightPlan FlightPlan {
            get {
                return flight_plan;
            }
        }

        public State CurrentState {
            get {
                return state;
            }
            private set {
                state = value;
                log.Debug(String.Format("state changed to {0}", value));
            }
        }

        private FlightPlan.FlightPlan flight_plan = null;

        /// <summary>
        /// Logs only when the leg actually changes.
        /// </summary>
        private FlightPlan.Leg CurrentLeg {
            get {
                return current_leg;
            }
            set {
                if (value != current_leg)
                    log.Debug(String.Format("current_leg set to {0}",
                                            value == null ? "none" : value.id));
                current_leg = value;
            }
        }
        private FlightPlan.Leg current_leg = null;

        /// <summary>
        /// Index passed to the flight plan's GetInitialLeg when generation starts.
        /// </summary>
        private int initial_leg = 0;

        /// <summary>
        /// Resume point: it is set to the next leg after each leg, and SetResumePoint can override
        /// it. A parked generator restarts from here.
        /// </summary>
        private FlightPlan.Leg start_leg = null;
        private Context start_context = null;

        private Context current_context;

        public WpGenerator()
        {
            lastWpFlightData = new FlightData();
        }

        public void SetFlightPlan(FlightPlan.FlightPlan fp, FlightData fd) {
            flight_plan = fp;
            lastWpFlightData = fd;
            // Must run before Start, because RunGenerator reads flight_plan and lastWpFlightData
            // without checks.
            CurrentState = State.Ready;
        }

        public void SetInitialLeg(int initialLeg) {
            initial_leg = initialLeg;
        }

        /// <summary>
        /// Body of the generator thread; it loops until Stop sets Done.
        /// </summary>
        private void RunGenerator()
        {
            CurrentLeg = flight_plan.GetInitialLeg(initial_leg);
            current_context = new Context();

            start_leg = CurrentLeg;
            // start_context refers to the same Context object as current_context until one of them
            // is reassigned.
            start_context = current_context;

            CurrentState = State.Running;

            // Each pass first answers a pending petition, so a WaitUpdate caller is released only
            // between steps, never in the middle of a leg's computation.
            while (CurrentState != State.Done) {
                lock (state_lock) {
                    if (pending_petition) {
                        wait_pet_wh.Set();
                        pending_petition = false;
                    }
                }
                switch (CurrentState) {
                    case State.Running:
                        if (CurrentLeg != null) {
                            FlightPlan.Waypoint fakeWaypoint;
                            log.DebugFormat("generating waypoints for leg {0}", CurrentLeg.id);
                            // A leg whose condition has no result yet parks the thread; Resume
                            // restarts from start_leg, which is still this leg.
                            if (CurrentLeg.AwaitsConditionResult()) {
                                NoPetitionWaitUpdate();
                            } else {
                                // The leg generator advances a copy, so lastWpFlightData changes
                                // only for the points AddWaypoint accepts.
                                FlightData fakeOrigin = new FlightData(lastWpFlightData);
                                LegWpGen legGen = WpGenerationLegFactory.Instance.
                                    GetGeneratorLeg(CurrentLeg);
                                List<FlightPlan.Waypoint> list =
                                    legGen.ComputeWaypoints(ref current_context, ref fakeOrigin);

                                // A leg that produces no point still gets an entry at the last
                                // position, so it stays visible to the searches that match entries
                                // by leg.
                                if (list.Count == 0)
                                {
                                    //Add fake waypoint
                                    fakeWaypoint = new FlightPlan.Waypoint(lastWpFlightData.WP);
                                    fakeWaypoint.leg = CurrentLeg;
                                    AddFakeWaypoint(fakeWaypoint, current_context);
                                }
                                else
                                {
                                    foreach (FlightPlan.Waypoint wp in list)
                                        AddWaypoint(wp, current_context);
                                }

                                // The next leg becomes the resume point at once, so a later park
                                // with no SetResumePoint continues after the leg just finished.
                                CurrentLeg = legGen.GetNext(ref current_context, false);
                                start_leg = CurrentLeg;
                                start_context = current_context;
                                // With no next leg the thread parks instead of exiting; only Stop
                                // ends the loop.
                                if (CurrentLeg == null)
                                {
                                    log.Debug("all legs processed.");
                                    // No next point comes to decide a held last point, so it is
                                    // released as it is.
                                    wpQueue.AcquireLock();
                                    try {
                                        foreach (LiveWaypoint lw in wpQueue)
                                            if (lw.OnHold)
                                                lw.Release(false);
                                    } finally {
                                        wpQueue.ReleaseLock();
                                    }
                                    NoPetitionWaitUpdate();
                                }
                            }
                        } else {
                            log.Debug("No current leg.");
                            NoPetitionWaitUpdate();
                        }
                        break;
                    // AutoResetEvent: a Resume or Stop signalled before this wait is kept until
                    // the wait, and one signal wakes one wait.
                    case State.AwaitingUpdate:
                        //Do not busy wait.
                        producer_wh.WaitOne();
                        log.Debug("Resume after waiting for update.");
                        log.DebugFormat("start leg is {0}", start_leg == null ? "null" : "non-null");
                        // Restarts from the resume point. If that point is null, the Running
                        // branch finds no leg and parks again.
                        CurrentLeg = start_leg;
                        if (CurrentLeg != null)
                            current_context = start_context;
                        break;
                }
            }

            log.Info("end of generator thread.");
        }

        public void Start()
        {
            // Each call starts a new thread running RunGenerator; WaitUpdate checks generator only
            // to know whether one was started.
            generator = new Thread(new ThreadStart(RunGenerator));
            generator.Start();
        }

        /// <summary>
        /// Parks with no petition, so nobody waits for an answer; RunGenerator calls it on its own
        /// thread.
        /// </summary>
        public void NoPetitionWaitUpdate()
        {
            lock (state_lock) {
                if (CurrentState != State.AwaitingUpdate) {
                    CurrentState = State.AwaitingUpdate;
                }
            }
        }

        public void WaitUpdate()
        {
            // Before Start() there is no generator thread to answer the petition.
            if (generator == null)
                return;
            // Whether this call raised the petition is kept apart from pending_petition, which the
            // generator clears once it answers, even before the wait below.
            bool petition = false;
            lock (state_lock) {
                // If the generator is already parked there is nothing to wait for, and the call
                // returns without raising a petition.
                if (CurrentState != State.AwaitingUpdate) {
                    CurrentState = State.AwaitingUpdate;
                    pending_petition = true;
                    petition = true;
                }
            }
            if (petition) {
                // Blocks until the generator's next loop pass, after which it heads into the
                // AwaitingUpdate wait.
                wait_pet_wh.WaitOne();
            }
        }

        public void Resume()
        {
            lock (state_lock) {
                // producer_wh is set even when the generator is not parked, which leaves the event
                // signalled, so the next park passes straight through.
                if (CurrentState == State.AwaitingUpdate)
                    CurrentState = State.Running;
                producer_wh.Set();
            }
        }

        /// <summary>
        /// Takes effect when a parked generator wakes and continues from restart_leg with context;
        /// both must be non-null for the log call.
        /// </summary>
        public void SetResumePoint(FlightPlan.Leg restart_leg, Context context) {
            start_leg = restart_leg;
            start_context = context;
            log.DebugFormat("resume point: leg {0}:{1}", restart_leg.id, context.ToString());
        }

        public void Stop()
        {
            lock (state_lock) {
                // A parked generator sees Done only after producer_wh wakes it; a running one sees
                // it at the next loop check.
                if (CurrentState == State.AwaitingUpdate) {
                    CurrentState = State.Done;
                    producer_wh.Set();
                } else
                    CurrentState = State.Done;
            }
        }

        /// <summary>
        /// Returns the first waypoint that is not deleted, or null when the queue is empty or its
        /// head is on hold while the generator is not running. The head is only peeked under the
        /// lock; the sleep on an on-hold head happens outside it so the generator can release it
        /// meanwhile.
        /// </summary>
        public LiveWaypoint GetWaypoint()
        {
            LiveWaypoint wp = null;
            bool found = false;
            while (!found) {
                LiveWaypoint lwp = null;
                wpQueue.AcquireLock();
                try {
                    if (wpQueue.Count > 0)
                        lwp = wpQueue.Peek();
                    else
                        found = true;
                } finally {
                    wpQueue.ReleaseLock();
                }

                if (!found) {
                    // A held point is waiting for the next point to decide whether its turn is
                    // replaced; polled every 100 ms. A parked generator adds no point until it
                    // resumes, so the head is then left for a later call.
                    while (lwp.OnHold && !lwp.Deleted) {
                        if (CurrentState != State.Running)
                            return null;
                        Thread.Sleep(100);
                    }
                    // The peeked head is removed whether it is handed out or skipped as deleted.
                    wpQueue.Dequeue();
                    if (!lwp.Deleted) {
                        wp = lwp;
                        found = true;
                    } else
                        log.DebugFormat("Ignoring deleted waypoint from leg {0}", lwp.LegInstanceId);
                }
            }
            return wp;
        }

        /// <summary>
        /// Replaces a held fly-by point when fly-by is not allowed: a point flyby_dist back along
        /// the incoming course, flagged fly-over, is appended, and the held tail is released with
        /// true. This runs before lastWpFlightData moves on, so its WP is still the held point and
        /// wp is the one after it.
        /// </summary>
        private void FlyByCheckAndReplace(FlightPlan.Waypoint wp, Context context)
        {
            if (WpGenParameters.Instance.FlyByAllowed())
                return;

            double flyby_dist = TurnComputation.ComputeFlybyDistance(
                lastWpFlightData.Course, lastWpFlightData.WP.speed.Value, lastWpFlightData.WP, wp);
            FlightPlan.Waypoint active = new FlightPlan.Waypoint(lastWpFlightData.WP);

            /*direction between wps*/
            double geo_dist, heading, reverse;
            Geodesy.geo_inverse_wgs_84(0, lastWpFlightData.WP.latitude.AsDouble(),
                                       lastWpFlightData.WP.longitude.AsDouble(),
                                       wp.latitude.AsDouble(), wp.longitude.AsDouble(),
                                       out heading, out geo_dist, out reverse);
            FlightPlan.Waypoint extra = new FlightPlan.Waypoint(lastWpFlightData.WP);

            active.Move(lastWpFlightData.Course, -flyby_dist);
            active.flyOver = true;

            extra.Move(heading, flyby_dist);
            extra.flyOver = true;

            wpQueue.AcquireLock();
            try {
                if (wpQueue.Count == 0) {
                    log.Warn("Nothing to replace. Queue length is 0.");
                    return;
                }
                LiveWaypoint queue_tail = null;
                // Searches from the tail, matching with == against the object that AddWaypoint
                // left in lastWpFlightData.WP.
                int i = wpQueue.Count - 1;
                while (queue_tail == null && i >= 0) {
                    if (wpQueue.Get(i).Waypoint == lastWpFlightData.WP)
                        queue_tail = wpQueue.Get(i);
                    else
                        i--;
                }
                // A missing tail or one not on hold is left untouched. A tail that is not fly-by,
                // or has zero displacement, is released with false instead of being replaced.
                if (queue_tail == null) {
                    log.WarnFormat("Fly-by waypoint not found in queue!");
                    return;
                }
                if (!queue_tail.OnHold) {
                    log.WarnFormat("Fly-by waypoint from leg {0} is not on hold!",
                                   queue_tail.Waypoint.leg.id);
                    return;
                }
                if (!queue_tail.Waypoint.flyBy) {
                    log.WarnFormat("Queue tail wp from leg {0} is not fly-by!",
                                   queue_tail.Waypoint.leg.id);
                    if (queue_tail.OnHold)
                        queue_tail.Release(false);
                    return;
                }
                if (flyby_dist == 0) {
                    log.WarnFormat("Fly-by distance is 0!", queue_tail.Waypoint.leg.id);
                    if (queue_tail.OnHold)
                        queue_tail.Release(false);
                    return;
                }
                log.DebugFormat("Queue length before replacing is {0}.", wpQueue.Count);
                log.DebugFormat("adding extra waypoints from leg {0}:{1} speed {2} alt {3}.",
                                wp.leg.id,
                                context.ToString(), wp.hasTargetSpeed ? wp.speed.ToString() : "null",
                                wp.hasTargetAlt ? wp.altitude.ToString() : "null");
                // The replacement is appended first, and the held tail is released only
                // afterwards, within the same lock.
                wpQueue.Enqueue(new LiveWaypoint(active, context));
                queue_tail.Release(true);
            } finally {
                wpQueue.ReleaseLock();
            }
        }

        /// <summary>
        /// Under FO_DF capability, the replacement check runs only when the previous point is
        /// flagged fly-by.
        /// </summary>
        private void FODFCapabilityPostProcessing(FlightPlan.Waypoint wp, Context context)
        {
            if (lastWpFlightData.WP.flyBy) {
                FlyByCheckAndReplace(wp, context);
            }
        }

        /// <summary>
        /// Counterpart for fly-over points when fly-over is not allowed: one point is moved
        /// fly_over_dist forward along the incoming course, not flagged fly-over, and appended. The
        /// held tail is then released with true.
        /// </summary>
        private void FlyOverCheckAndReplace(FlightPlan.Waypoint wp, Context context)
        {
            if (WpGenParameters.Instance.FlyOverAllowed())
                return;

            double fly_over_dist;
            // The last argument to ComputeFlybyDisplacement is true only when the new point
            // belongs to a TFLeg.
            if (wp.leg is FlightPlan.TFLeg) {
                fly_over_dist = TurnComputation.ComputeFlybyDisplacement(
                    lastWpFlightData.Course, lastWpFlightData.WP.speed.Value,
                    lastWpFlightData.WP, wp, true);
            } else {
                fly_over_dist = TurnComputation.ComputeFlybyDisplacement(
                    lastWpFlightData.Course, lastWpFlightData.WP.speed.Value,
                    lastWpFlightData.WP, wp, false);
            }

            FlightPlan.Waypoint new_wp = new FlightPlan.Waypoint(lastWpFlightData.WP);

            new_wp.Move(lastWpFlightData.Course, fly_over_dist);
            new_wp.flyOver = false;

            wpQueue.AcquireLock();
            try {
                if (wpQueue.Count == 0) {
                    log.Warn("Nothing to replace. Queue length is 0.");
                    return;
                }
                LiveWaypoint queue_tail = null;
                int i = wpQueue.Count - 1;
                while (queue_tail == null && i >= 0) {
                    if (wpQueue.Get(i).Waypoint == lastWpFlightData.WP)
                        queue_tail = wpQueue.Get(i);
                    else
                        i--;
                }
                if (queue_tail == null) {
                    log.WarnFormat("Fly-over waypoint not found in queue!");
                    return;
                }
                if (!queue_tail.OnHold) {
                    log.WarnFormat("Fly-over waypoint from leg {0} is not on hold!",
                                   queue_tail.Waypoint.leg.id);
                    return;
                }
                if (!queue_tail.Waypoint.flyOver) {
                    log.WarnFormat("Queue tail wp from leg {0} is not fly-over!",
                                   queue_tail.Waypoint.leg.id);
                    if (queue_tail.OnHold)
                        queue_tail.Release(false);
                    return;
                }
                if (fly_over_dist == 0) {
                    log.WarnFormat("Displacement distance is 0!",
                                   queue_tail.Waypoint.leg.id);
                    if (queue_tail.OnHold)
                        queue_tail.Release(false);
                    return;
                }
                log.DebugFormat("Queue length before replacing is {0}.", wpQueue.Count);
                log.DebugFormat("adding extra waypoints from leg {0}:{1} speed {2} alt {3}.",
                                wp.leg.id,
                                context.ToString(), wp.hasTargetSpeed ? wp.speed.ToString() : "null",
                                wp.hasTargetAlt ? wp.altitude.ToString() : "null");
                wpQueue.Enqueue(new LiveWaypoint(new_wp, context));
                queue_tail.Release(true);
            } finally {
                wpQueue.ReleaseLock();
            }
        }
        private void FBTFCapabilityPostProcessing(FlightPlan.Waypoint wp, Context context)
        {
            if (lastWpFlightData.WP.flyOver) {
                FlyOverCheckAndReplace(wp, context);
            }
        }

        /// <summary>
        /// Accepts a generated point. It is copied and dropped if within MinWpDist of the last
        /// point. Otherwise it takes the last point's altitude and speed where it has no target,
        /// and is checked against the held previous point. It is then queued, on hold if its own
        /// turn type is not allowed, and becomes the new last point.
        /// </summary>
        private void AddWaypoint(FlightPlan.Waypoint wpin, Context context)
        {
            /*Preventive copy - we don't want to modify the FPlan data!*/
            FlightPlan.Waypoint wp = new FlightPlan.Waypoint(wpin);
            string message = string.Format("adding waypoint from leg {0}:{1} {2} {3} {4}m/s {5}m.",
                                           wp.leg.id, context.ToString(), wp.latitude.AsString(),
                                           wp.longitude.AsString(),
                                           wp.hasTargetSpeed ? wp.speed.ToString() : "?",
                                           wp.hasTargetAlt ? wp.altitude.ToString() : "?");



            // Uptade below tests the same distance, so afterwards lastWpFlightData.WP is this very
            // copy, which later replacement searches match in the queue.
            if (lastWpFlightData.WP.Distance(wp) > WpGenParameters.Instance.MinWpDist) {
                if (!wp.hasTargetAlt)
                    wp.altitude = lastWpFlightData.WP.altitude;
                if (!wp.hasTargetSpeed)
                    wp.speed = lastWpFlightData.WP.speed;
                WpGenParameters wpgen = WpGenParameters.Instance;
                // Post-processing runs before this point is queued and before lastWpFlightData
                // moves, so it still refers to the previous point.
                if (wpgen.VasCapability == WpGenParameters.VasNavCapability.FO_DF) {
                    FODFCapabilityPostProcessing(wp, context);
                } else if (wpgen.VasCapability == WpGenParameters.VasNavCapability.FB_TF) {
                    FBTFCapabilityPostProcessing(wp, context);
                }

                // A held point stays undecided until the next accepted point arrives and runs the
                // post-processing above.
                if (wp.flyBy && !wpgen.FlyByAllowed())
                    AddOnHoldWaypoint(wp, context);
                else if (wp.flyOver && !wpgen.FlyOverAllowed())
                    AddOnHoldWaypoint(wp, context);
                else {
                    log.Debug(message);
                    wpQueue.Enqueue(new LiveWaypoint(wp, context));
                }
                lastWpFlightData.Uptade(wp, FlightData.LegType.Other);
            } else {
                log.WarnFormat("Waypoint from leg {0}:{1} {2} {3} {4}m/s {5}m not added. Too close!",
                               wp.leg.id, context.ToString(), wp.latitude.AsString(),
                               wp.longitude.AsString(), wp.hasTargetSpeed ? wp.speed.ToString() : "?",
                               wp.hasTargetAlt ? wp.altitude.ToString() : "?");

            }

        }

        /// <summary>
        /// Queued directly, with no distance check, no hold and no update of lastWpFlightData.
        /// </summary>
        private void AddFakeWaypoint(FlightPlan.Waypoint wp, Context context)
        {
            log.DebugFormat("Adding fake waypoint for leg {0} to the queue.", wp.leg.id);
            wpQueue.Enqueue(new LiveWaypoint(wp, context, true));
        }
        private LiveWaypoint AddOnHoldWaypoint(FlightPlan.Waypoint wp, Context context)
        {
            log.DebugFormat("Adding OnHold waypoint for leg {0} to the queue.", wp.leg.id);
            LiveWaypoint lwp = new LiveWaypoint(wp, context);
            lwp.PutOnHold();
            wpQueue.Enqueue(lwp);
            return lwp;
        }

        /// <summary>
        /// Returns the first entry of changed that has the same ids as leg by CompareIds, or null.
        /// </summary>
        private FlightPlan.Leg InArray(FlightPlan.Leg[] changed, FlightPlan.Leg leg)
        {
            foreach (FlightPlan.Leg inv_leg in changed)
                if (inv_leg.CompareIds(leg))
                    return inv_leg;
            return null;
        }

        /// <summary>
        /// Scans from the head for the first live entry of a leg instance other than curInstId
        /// whose leg is in changed. It returns that changed leg and the entry's context; on false
        /// both outputs stay null.
        /// </summary>
        public bool FindOldestInvalid(string curInstId, FlightPlan.Leg[] changed,
                                      out FlightPlan.Leg invLeg, out Context context)
        {
            invLeg = null;
            context = null;

            foreach (LiveWaypoint lw in wpQueue) {
                if (!lw.Deleted && lw.LegInstanceId != curInstId) {
                    FlightPlan.Leg inChanged = InArray(changed, lw.Waypoint.leg);
                    if (inChanged != null) {
                        invLeg = inChanged;
                        context = lw.Context;
                        break;
                    }
                }
            }

            if (invLeg != null)
                return true;
            else
                return false;
        }

        public void ClearQueue(FlightPlan.Waypoint newLast)
        {
            log.DebugFormat("Clearing queue of generated waypoints");
            wpQueue.Clear();
            lastWpFlightData.WP = newLast;
        }

        /// <summary>
        /// Marks as deleted the first live entry of invalid's leg whose context is == context, and
        /// every entry after it, including ones already deleted. lastWpFlightData.WP ends at the
        /// last live entry kept before it, or at newLast if none is kept.
        /// </summary>
        public void ClearQueue(FlightPlan.Leg invalid, Context context, FlightPlan.Waypoint newLast)
        {
            bool found = false;
            lastWpFlightData.WP = newLast;

            foreach (LiveWaypoint lw in wpQueue) {
                if (!lw.Deleted && !found)
                    found = invalid.CompareIds(lw.Waypoint.leg) && lw.Context == context;
                if (found) {
                    log.DebugFormat("Deleting waypoint from leg {0}", lw.LegInstanceId);
                    lw.MarkAsDeleted();
                } else if (lw.Deleted) {
                    log.DebugFormat("Ignoring deleted waypoint from leg {0}", lw.LegInstanceId);
                } else {
                    lastWpFlightData.WP=lw.Waypoint;
                    log.DebugFormat("Keeping waypoint from leg {0}", lw.LegInstanceId);
                }
            }
        }

        /// <summary>
        /// If any entry belongs to legId, every entry ahead of its first one is marked deleted, so
        /// GetWaypoint skips them. Entries of legId count even when deleted; the result says
        /// whether one was found.
        /// </summary>
        public bool GotoLegDiscard(string legId)
        {
            bool found = false;

            wpQueue.AcquireLock();
            try {
                foreach (LiveWaypoint lw in wpQueue)
                    if (lw.Waypoint.leg.id == legId) {
                        found = true;
                        break;
                    }
                if (found) {
                    foreach (LiveWaypoint lw in wpQueue) {
                        if (lw.Waypoint.leg.id != legId) {
                            lw.MarkAsDeleted();
                            log.DebugFormat("Deleting waypoint from leg {0}", lw.Waypoint.leg.id);
                        } else {
                            break;
                        }
                    }
                }
            } finally {
                wpQueue.ReleaseLock();
            }

            return found;
        }

        /// <summary>
        /// Returns the leg id of the first live, non-fake entry from another leg instance, or null.
        /// </summary>
        public string FindLegDifferentThan(string legInstanceId)
        {
            string legId = null;

            wpQueue.AcquireLock();
            try {
                foreach (LiveWaypoint lw in wpQueue) {
                    if (!lw.Deleted && !lw.IsFake)
                        if (lw.LegInstanceId != legInstanceId) {
                            legId = lw.Waypoint.leg.id;
                            break;
                        }
                }
            } finally {
                wpQueue.ReleaseLock();
            }
            return legId;
        }

        /// <summary>
        /// Finds the first live entry of leg id and returns its context. prev is the last live,
        /// non-fake entry before it, and is null when there is none, even if found is true.
        /// </summary>
        public bool FindDestinationLeg(string id, out LiveWaypoint prev, out Context context)
        {
            bool found = false;
            prev = null;
            context = null;

            wpQueue.AcquireLock();
            try {
                foreach (LiveWaypoint lw in wpQueue) {
                    if (id == lw.Waypoint.leg.id && !lw.Deleted) {
                        context = lw.Context;
                        found = true;
                        break;
                    }
                    if (!lw.Deleted && !lw.IsFake)
                        prev = lw;
                }
            } finally {
                wpQueue.ReleaseLock();
            }

            return found;
        }

        /// <summary>
        /// Builds a direct leg from prev's waypoint to dest, then clears the queue so generation
        /// continues from fData's position. That leg, with a cloned context, becomes the resume
        /// point for a parked generator. prev must be non-null.
        /// </summary>
        public void GenDFGotoLeg(FlightPlan.Leg dest, FlightData fData, LiveWaypoint prev, Context context)
        {
            FlightPlan.Leg origin = prev.Waypoint.leg;
            FlightPlan.DFLeg DirectLeg = new FlightPlan.DFLeg(origin.stage, "DFGotoLeg",
                                                              prev.Waypoint, dest.id,
                                                              null, null);
            DirectLeg.next = dest;
            LegWpGen generator = new LegWpGen(DirectLeg);

            FlightData fDirToLeg = new FlightData(fData);

            // Empties the whole queue; lastWpFlightData.WP becomes the copy of fData's waypoint.
            ClearQueue(fDirToLeg.WP);

            // Cloning keeps the caller's context unchanged while ComputeWaypoints advances it.
            context = context.Clone() as Context;
            FlightData fTemp = new FlightData(fData);
            List<FlightPlan.Waypoint> wpTemp = generator.ComputeWaypoints(ref context, ref fTemp);

            wpQueue.AcquireLock();
            try {
                SetResumePoint(DirectLeg, context);
            } finally {
                wpQueue.ReleaseLock();
            }
        }

        /// <summary>
        /// Runs the whole generation synchronously on the calling thread, from the initial leg to
        /// the end, and drains the queue into a list. It uses the same fields as RunGenerator, but
        /// adds no fake points and does not stop at legs awaiting a condition. Held entries are
        /// returned as they are.
        /// </summary>
        public List<LiveWaypoint> GetWaypointsInActivePath()
        {
            CurrentLeg = flight_plan.GetInitialLeg(initial_leg);
            current_context = new Context();

            start_leg = CurrentLeg;
            start_context = current_context;

            while (CurrentLeg != null) {
                FlightData fakeOrigin = new FlightData(lastWpFlightData);
                LegWpGen legGen = WpGenerationLegFactory.Instance.
                    GetGeneratorLeg(CurrentLeg);
                List<FlightPlan.Waypoint> list =
                    legGen.ComputeWaypoints(ref current_context, ref fakeOrigin);

                if (list.Count > 0) {
                    foreach (FlightPlan.Waypoint wp in list)
                        AddWaypoint(wp, current_context);
                }

                CurrentLeg = legGen.GetNext(ref current_context, false);
                start_leg = CurrentLeg;
                start_context = current_context;

            }

            var waypointList = new List<LiveWaypoint>();

            // Entries are taken in queue order, deleted ones included.
            while(wpQueue.Count > 0)
                waypointList.Add(wpQueue.Dequeue());

            return waypointList;
        }

        /// <summary>
        /// Snapshot taken under the queue lock; the list holds the same LiveWaypoint objects, so
        /// marking them still affects the queue.
        /// </summary>
        public List<LiveWaypoint> getQueue()
        {
            //Get a copy of the elements in the queue
            List<LiveWaypoint> wpQueue_copy = new List<LiveWaypoint>();
            wpQueue.AcquireLock();
            foreach (LiveWaypoint lw in wpQueue) {
                wpQueue_copy.Add(lw);
            }
            wpQueue.ReleaseLock();

            return wpQueue_copy;
        }

        /// <summary>
        /// Sets dest.next and dest.nextid to the leg of the first entry whose LegInstanceId differs
        /// from legInstance. Since found_1 is never changed from true, that entry can lie ahead of
        /// legInstance's entries and can be deleted. If no entry differs, dest is left unchanged.
        /// </summary>
        public void findLegNext(string legInstance, ref FlightPlan.Leg dest)
        {
            wpQueue.AcquireLock();
            bool found = false, found_1 = true;
            try {
                foreach (LiveWaypoint lw in wpQueue) {
                    if (legInstance == lw.LegInstanceId && found == false) {
                        found = true;
                    }

                    if ((legInstance != lw.LegInstanceId && found == true) ||
                        (legInstance != lw.LegInstanceId && found_1 == true)) {
                        dest.next = lw.Waypoint.leg;
                        dest.nextid = lw.Waypoint.leg.id;
                        break;
                    }
                }
            } finally {
                wpQueue.ReleaseLock();
            }
        }
    }
}
