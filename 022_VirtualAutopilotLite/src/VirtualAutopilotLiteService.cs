using System;
using System.Collections.Generic;
using System.Linq;
using Marea;
using System.Threading;
using VirtualAutopilotInterface;
using System.Device.Location;
using log4net;
using System.Reflection;
using USAL;

namespace VirtualAutopilotLite
{
    /// <summary>
    /// Bridges the messaging container and the autopilot: incoming variables and events are routed
    /// by name to the autopilot, the waypoint administrator and the shared global area, and
    /// outgoing values go through the publisher.
    /// </summary>
    public class VirtualAutopilotLiteService : IService
    {
        IServiceContainer container;
        /// <summary>
        /// One logger for the whole class, named after the declaring type so log4net configuration
        /// can target it by type name.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set false on Start and true on Stop; it is public so other code can read whether the
        /// service is shutting down.
        /// </summary>
        public bool end;
        Thread th;
        /// <summary>
        /// Created in Run, so any handler that uses it relies on Run having finished first.
        /// </summary>
        WPAdministrator wpadmin;
        /// <summary>
        /// Publisher and global area are process-wide singletons, so every instance of this service
        /// shares the same published state and settings.
        /// </summary>
        public Publisher publisher = Publisher.getInstance();
        /// <summary>
        /// Telemetry listener thread; a new one is created each time the state changes to
        /// CONFIGURE_AND_CHECK and it is aborted on OFFLINE or Stop.
        /// </summary>
        public Thread ThTelemetry;
        ThreadStart SThreadClearFP;
        Thread ThreadClearFP;
        /// <summary>
        /// Also stored in the global area by Run, so this field and GlobalVasStructure.autopilot
        /// refer to the same autopilot object.
        /// </summary>
        IAutopilot ap;
        GlobalArea_VAS GlobalVasStructure = GlobalArea_VAS.getInstance();

        /// <summary>
        /// Starts the Virtual Autopilot. (States to OFFLINE)
        /// </summary>
        /// <param name="container">Holds subscriptions to services.</param>
        /// <returns></returns>
        public bool Start(IServiceContainer container)
        {
            log.Info("Virtual Autopilot Service started");
            // The service registers itself before the container field is stored and before Run, so
            // the container already knows it while ap and wpadmin are still unset.
            container.RegisterService(this);


            this.container = container;
            // Cleared here so a service that was stopped and then started again does not keep
            // reporting the shutdown flag.
            end = false;

            #region Subscribe Variables

            // Every subscribed name is prefixed with the vehicle ident, so commands meant for
            // another vehicle ident are never delivered to this instance.
            container.SubscribeVariable(GlobalVasStructure.vassettings.ident + ".ChangeVasState", this);
            container.SubscribeVariable(GlobalVasStructure.vassettings.ident + ".deflectionSurfaceControl", this);
            // newWp is the only name subscribed as an event, so it arrives in EventFired; all the
            // others arrive in VariableChanged.
            container.SubscribeEvent(GlobalVasStructure.vassettings.ident + ".newWp", this);
            container.SubscribeVariable(GlobalVasStructure.vassettings.ident + ".newMainRwy", this);
            container.SubscribeVariable(GlobalVasStructure.vassettings.ident + ".clearWps", this);
            container.SubscribeVariable(GlobalVasStructure.vassettings.ident + ".DiscardWP", this);
            container.SubscribeVariable(GlobalVasStructure.vassettings.ident + ".newUavSpeed", this);
            container.SubscribeVariable(GlobalVasStructure.vassettings.ident + ".newUavAltitude", this);
            container.SubscribeVariable(GlobalVasStructure.vassettings.ident + ".newUavBearing", this);
            container.SubscribeVariable(GlobalVasStructure.vassettings.ident + ".ChangeNavigationQueue", this);

            #endregion

            // The container is handed to the publisher before Run, because Run publishes the
            // initial OFFLINE state through the publisher.
            publisher.Add_container(container);
            // Run creates the autopilot and the waypoint administrator; handlers that touch ap or
            // wpadmin depend on this call having completed.
            Run();
            return true;
        }



        /// <summary>
        /// Stops the Virtual Autopilot.
        /// </summary>
        /// <param name="container">Holds subscriptions to services.</param>
        public bool Stop(IServiceContainer container)
        {
            // The flag is raised first, so code polling it sees the shutdown before the threads
            // are torn down.
            end = true;
            // The autopilot is stopped before its listener threads are aborted; ap must be
            // non-null here, which holds only after Run has executed.
            ap.Stop();
            // Thread.Abort raises ThreadAbortException inside the target thread; the null checks
            // cover threads that were never created, such as telemetry before CONFIGURE_AND_CHECK.
            if (th != null) th.Abort();
            if (ThTelemetry != null) ThTelemetry.Abort();
            log.Info("Virtual Autopilot Service stopped");

            #region Unsubscribe Variables
            // These unsubscribe calls mirror the subscriptions made in Start, using the same ident
            // prefix so the names match exactly.
            container.UnsubscribeVariable(GlobalVasStructure.vassettings.ident + ".ChangeVasState", this);
            container.UnsubscribeVariable(GlobalVasStructure.vassettings.ident + ".deflectionSurfaceControl", this);
            container.UnsubscribeVariable(GlobalVasStructure.vassettings.ident + ".newMainRwy", this);
            container.UnsubscribeVariable(GlobalVasStructure.vassettings.ident + ".clearWps", this);
            container.UnsubscribeVariable(GlobalVasStructure.vassettings.ident + ".DiscardWP", this);
            container.UnsubscribeVariable(GlobalVasStructure.vassettings.ident + ".newUavSpeed", this);
            container.UnsubscribeVariable(GlobalVasStructure.vassettings.ident + ".newUavAltitude", this);
            container.UnsubscribeVariable(GlobalVasStructure.vassettings.ident + ".newUavBearing", this);
            container.UnsubscribeVariable(GlobalVasStructure.vassettings.ident + ".ChangeNavigationQueue", this);
            #endregion
            // Start registered the service; leaving the container also ends the newWp subscription and the
            // ClearVAS function, so a stopped VAS answers neither.
            container.UnregisterService(this);

            return true;
        }



        /// <summary>
        /// Event treatment. This function treats the events subscribed.
        /// </summary>
        /// <param name="id">Identification of the event.</param>
        /// <param name="value">Value of the event.</param>
        public void EventFired(string id, object value)
        {


            // Names have the form "ident.name", for example "UAV1.newWp" splits into ["UAV1",
            // "newWp"]. An id with no dot yields a single element, so str[1] would throw
            // IndexOutOfRangeException.
            string[] str = id.Split('.');

            // If the ident itself contained a dot, str[0] would hold only its first part and this
            // comparison would never match.
            if (str[0] == GlobalVasStructure.vassettings.ident.ToString())
            {


                switch (str[1])
                {

                    case "newWp":
                        // The cast throws InvalidCastException if the payload is not a Waypoint,
                        // and the waypoint is then not added.
                        Waypoint newWp = (Waypoint)value;           //cast to waypoint variable
                        // The waypoint is added first and only then checked for repetition, so the
                        // check runs against a list that already contains it.
                        wpadmin.AddWP(newWp);                   //Adds waypoint to VAS
                        wpadmin.CheckifRepeated(newWp);        //Checks if waypoint is repeated with those alredy created
                        break;

                }
            }

        }




        /// <summary>
        /// Variable Changed treatment. This function treats the variable changed suscribed.
        /// </summary>
        /// <param name="id">Identification of the variable changed.</param>
        /// <param name="value">Value of the variable changed.</param>
        public void VariableChanged(string id, object value)
        {


            // Uses the same "ident.name" split and ident match as EventFired, with the same
            // requirement that the id contain a dot.
            string[] str = id.Split('.');

            if (str[0] == GlobalVasStructure.vassettings.ident.ToString())
            {
                switch (str[1])
                {


                    #region Change VAS state
                    case "ChangeVasState":


                        // The payload must be a VasStates; the inner switch dispatches on its
                        // type. Every branch follows one pattern: ask the states manager whether
                        // the transition is allowed, and only if it is, record the state and tell
                        // the autopilot.
                        VasStates vasst = (VasStates)value;
                        switch (vasst.GetVasStateType())
                        {

                            #region OFFLINE
                            case VasStateType.OFFLINE:
                                // A rejected transition only writes a log entry. The current
                                // state, the next state and the autopilot are all left unchanged.
                                if (GlobalVasStructure.vas_States_Manager.toStop())
                                {
                                    // The received object itself becomes the current state, and
                                    // NextState records its type, so both agree once the
                                    // transition is accepted.
                                    GlobalVasStructure.vas_States_Manager.VasCurrentState = vasst;
                                    GlobalVasStructure.vas_States_Manager.NextState = vasst.GetVasStateType();
                                    // The autopilot receives a new VasStates built from the enum,
                                    // not the object received from the network.
                                    ap.ChangeState(new VirtualAutopilotInterface.VasStates(VasStateType.OFFLINE));
                                    log.Info("Virtual Autopilot is in " + GlobalVasStructure.vas_States_Manager.VasCurrentState + " mode.");

                                    // Leaving CONFIGURE_AND_CHECK started the telemetry thread, so
                                    // going OFFLINE ends it; the IsAlive check avoids aborting a
                                    // thread that has already finished.
                                    if (ThTelemetry.IsAlive == true)
                                    {
                                        ThTelemetry.Abort();
                                        log.Info("Virtual Autopilot Telemetry stopped");
                                    }

                                }
                                else
                                {
                                    log.Info("Bad state transition: The VAS can not change to " + vasst);
                                }

                                break;
                            #endregion

                            #region CONFIGURE AND CHECK
                            case VasStateType.CONFIGURE_AND_CHECK:
                                if (GlobalVasStructure.vas_States_Manager.toConfigureAndCheck())
                                {
                                    // The application and vehicle XML settings are reloaded before
                                    // the autopilot changes state, so the autopilot sees the fresh
                                    // configuration when it enters CONFIGURE_AND_CHECK.
                                    GlobalVasStructure.appoperties.StartReadingXML();
                                    GlobalVasStructure.uavproperties.StartReadingXML();
                                    GlobalVasStructure.vas_States_Manager.VasCurrentState = vasst;
                                    GlobalVasStructure.vas_States_Manager.NextState = vasst.GetVasStateType();
                                    ap.ChangeState(new VirtualAutopilotInterface.VasStates(VasStateType.CONFIGURE_AND_CHECK));
                                    log.Info("Virtual Autopilot is in " + GlobalVasStructure.vas_States_Manager.VasCurrentState + " mode.");

                                    // Telemetry listening starts only after the autopilot has been
                                    // switched to CONFIGURE_AND_CHECK. Each accepted transition
                                    // into this state creates and starts a new thread and
                                    // overwrites the field.
                                    ThreadStart SThTelemetry = new ThreadStart(ap.ListenAP);
                                    ThTelemetry = new Thread(SThTelemetry);
                                    ThTelemetry.Start();

                                }
                                else
                                {
                                    log.Info("Bad state transition: The VAS can not change to " + vasst);
                                }

                                break;
                            #endregion

                            #region PARKING
                            // PARKING, and every state after it, only record the new state and
                            // notify the autopilot. They start or stop no threads and reload no
                            // settings.
                            case VasStateType.PARKING:
                                if (GlobalVasStructure.vas_States_Manager.toParking())
                                {
                                    GlobalVasStructure.vas_States_Manager.VasCurrentState = vasst;
                                    GlobalVasStructure.vas_States_Manager.NextState = vasst.GetVasStateType();
                                    ap.ChangeState(new VirtualAutopilotInterface.VasStates(VasStateType.PARKING));
                                    log.Info("Virtual Autopilot is in " + GlobalVasStructure.vas_States_Manager.VasCurrentState + " mode.");
                                }
                                else
                                {
                                    log.Info("Bad state transition: The VAS can not change to " + vasst);
                                }

                                break;
                            #endregion

                            #region AUTO TAXI
                            case VasStateType.AUTO_TAXI:
                                if (GlobalVasStructure.vas_States_Manager.toAutoTaxi())
                                {
                                    GlobalVasStructure.vas_States_Manager.VasCurrentState = vasst;
                                    GlobalVasStructure.vas_States_Manager.NextState = vasst.GetVasStateType();
                                    ap.ChangeState(new VirtualAutopilotInterface.VasStates(VasStateType.AUTO_TAXI));
                                    log.Info("Virtual Autopilot is in " + GlobalVasStructure.vas_States_Manager.VasCurrentState + " mode.");
                                }
                                else
                                {
                                    log.Info("Bad state transition: The VAS can not change to " + vasst);
                                }

                                break;
                            #endregion

                            #region MANUAL TAXI
                            case VasStateType.MANUAL_TAXI:
                                if (GlobalVasStructure.vas_States_Manager.toManualTaxi())
                                {
                                    GlobalVasStructure.vas_States_Manager.VasCurrentState = vasst;
                                    GlobalVasStructure.vas_States_Manager.NextState = vasst.GetVasStateType();
                                    ap.ChangeState(new VirtualAutopilotInterface.VasStates(VasStateType.MANUAL_TAXI));
                                    log.Info("Virtual Autopilot is in " + GlobalVasStructure.vas_States_Manager.VasCurrentState + " mode.");
                                }
                                else
                                {
                                    log.Info("Bad state transition: The VAS can not change to " + vasst);
                                }

                                break;
                            #endregion

                            #region MANUAL TAKEOFF
                            case VasStateType.MANUAL_TAKEOFF:
                                if (GlobalVasStructure.vas_States_Manager.toManualTakeOff())
                                {
                                    GlobalVasStructure.vas_States_Manager.VasCurrentState = vasst;
                                    GlobalVasStructure.vas_States_Manager.NextState = vasst.GetVasStateType();
                                    ap.ChangeState(new VirtualAutopilotInterface.VasStates(VasStateType.MANUAL_TAKEOFF));
                                    log.Info("Virtual Autopilot is in " + GlobalVasStructure.vas_States_Manager.VasCurrentState + " mode.");
                                }
                                else
                                {
                                    log.Info("Bad state transition: The VAS can not change to " + vasst);
                                }

                                break;
                            #endregion

                            #region AUTO TAKEOFF
                            case VasStateType.AUTO_TAKEOFF:
                                if (GlobalVasStructure.vas_States_Manager.toAutoTakeOff())
                                {
                                    GlobalVasStructure.vas_States_Manager.VasCurrentState = vasst;
                                    GlobalVasStructure.vas_States_Manager.NextState = vasst.GetVasStateType();
                                    ap.ChangeState(new VirtualAutopilotInterface.VasStates(VasStateType.AUTO_TAKEOFF));
                                    log.Info("Virtual Autopilot is in " + GlobalVasStructure.vas_States_Manager.VasCurrentState + " mode.");
                                }
                                else
                                {
                                    log.Info("Bad state transition: The VAS can not change to " + vasst);
                                }
                                break;
                            #endregion

                            #region WAYPOINT NAVIGATION
                            case VasStateType.WAYPOINT_NAVIGATION:
                                if (GlobalVasStructure.vas_States_Manager.toWaypointNavigation())
                                {
                                    GlobalVasStructure.vas_States_Manager.VasCurrentState = vasst;
                                    GlobalVasStructure.vas_States_Manager.NextState = vasst.GetVasStateType();
                                    ap.ChangeState(new VirtualAutopilotInterface.VasStates(VasStateType.WAYPOINT_NAVIGATION));
                                    log.Info("Virtual Autopilot is in " + GlobalVasStructure.vas_States_Manager.VasCurrentState + " mode.");
                                }
                                else
                                {
                                    log.Info("Bad state transition: The VAS can not change to " + vasst);
                                }

                                break;
                            #endregion

                            #region DIRECTED 
                            case VasStateType.DIRECTED:
                                if (GlobalVasStructure.vas_States_Manager.toDirected())
                                {
                                    GlobalVasStructure.vas_States_Manager.VasCurrentState = vasst;
                                    GlobalVasStructure.vas_States_Manager.NextState = vasst.GetVasStateType();
                                    ap.ChangeState(new VirtualAutopilotInterface.VasStates(VasStateType.DIRECTED));
                                    log.Info("Virtual Autopilot is in " + GlobalVasStructure.vas_States_Manager.VasCurrentState + " mode.");
                                }
                                else
                                {
                                    log.Info("Bad state transition: The VAS can not change to " + vasst);
                                }

                                break;
                            #endregion

                            #region HOLD
                            case VasStateType.HOLD:
                                if (GlobalVasStructure.vas_States_Manager.toHold())
                                {
                                    GlobalVasStructure.vas_States_Manager.VasCurrentState = vasst;
                                    GlobalVasStructure.vas_States_Manager.NextState = vasst.GetVasStateType();
                                    ap.ChangeState(new VirtualAutopilotInterface.VasStates(VasStateType.HOLD));
                                    log.Info("Virtual Autopilot is in " + GlobalVasStructure.vas_States_Manager.VasCurrentState + " mode.");
                                }
                                else
                                {
                                    log.Info("Bad state transition: The VAS can not change to " + vasst);
                                }

                                break;
                            #endregion

                            #region MANUAL NAVIGATION
                            case VasStateType.MANUAL_NAVIGATION:
                                if (GlobalVasStructure.vas_States_Manager.toManualNavigation())
                                {
                                    GlobalVasStructure.vas_States_Manager.VasCurrentState = vasst;
                                    GlobalVasStructure.vas_States_Manager.NextState = vasst.GetVasStateType();
                                    ap.ChangeState(new VirtualAutopilotInterface.VasStates(VasStateType.MANUAL_NAVIGATION));
                                    log.Info("Virtual Autopilot is in " + GlobalVasStructure.vas_States_Manager.VasCurrentState + " mode.");
                                }
                                else
                                {
                                    log.Info("Bad state transition: The VAS can not change to " + vasst);
                                }

                                break;
                            #endregion

                            #region LAND PATTERN
                            case VasStateType.LAND_PATTERN:
                                if (GlobalVasStructure.vas_States_Manager.toLandPattern())
                                {
                                    GlobalVasStructure.vas_States_Manager.VasCurrentState = vasst;
                                    GlobalVasStructure.vas_States_Manager.NextState = vasst.GetVasStateType();
                                    ap.ChangeState(new VirtualAutopilotInterface.VasStates(VasStateType.LAND_PATTERN));
                                    log.Info("Virtual Autopilot is in " + GlobalVasStructure.vas_States_Manager.VasCurrentState + " mode.");
                                }
                                else
                                {
                                    log.Info("Bad state transition: The VAS can not change to " + vasst);
                                }

                                break;
                            #endregion

                            #region AUTO LAND
                            case VasStateType.AUTO_LAND:
                                if (GlobalVasStructure.vas_States_Manager.toAutoLand())
                                {
                                    GlobalVasStructure.vas_States_Manager.VasCurrentState = vasst;
                                    GlobalVasStructure.vas_States_Manager.NextState = vasst.GetVasStateType();
                                    ap.ChangeState(new VirtualAutopilotInterface.VasStates(VasStateType.AUTO_LAND));
                                    log.Info("Virtual Autopilot is in " + GlobalVasStructure.vas_States_Manager.VasCurrentState + " mode.");
                                }
                                else
                                {
                                    log.Info("Bad state transition: The VAS can not change to " + vasst);
                                }

                                break;
                            #endregion

                            #region LAND ABORT
                            case VasStateType.LAND_ABORT:
                                if (GlobalVasStructure.vas_States_Manager.toLandAbort())
                                {
                                    GlobalVasStructure.vas_States_Manager.VasCurrentState = vasst;
                                    GlobalVasStructure.vas_States_Manager.NextState = vasst.GetVasStateType();
                                    ap.ChangeState(new VirtualAutopilotInterface.VasStates(VasStateType.LAND_ABORT));
                                    log.Info("Virtual Autopilot is in " + GlobalVasStructure.vas_States_Manager.VasCurrentState + " mode.");
                                }
                                else
                                {
                                    log.Info("Bad state transition: The VAS can not change to " + vasst);
                                }

                                break;
                            #endregion

                            #region MANUAL LAND
                            case VasStateType.MANUAL_LAND:
                                if (GlobalVasStructure.vas_States_Manager.toManualLand())
                                {
                                    GlobalVasStructure.vas_States_Manager.VasCurrentState = vasst;
                                    GlobalVasStructure.vas_States_Manager.NextState = vasst.GetVasStateType();
                                    ap.ChangeState(new VirtualAutopilotInterface.VasStates(VasStateType.MANUAL_LAND));
                                    log.Info("Virtual Autopilot is in " + GlobalVasStructure.vas_States_Manager.VasCurrentState + " mode.");
                                }
                                else
                                {
                                    log.Info("Bad state transition: The VAS can not change to " + vasst);
                                }

                                break;
                            #endregion

                            #region SAFE HOLD
                            case VasStateType.SAFE_HOLD:
                                if (GlobalVasStructure.vas_States_Manager.toSafeHold())
                                {
                                    GlobalVasStructure.vas_States_Manager.VasCurrentState = vasst;
                                    GlobalVasStructure.vas_States_Manager.NextState = vasst.GetVasStateType();
                                    ap.ChangeState(new VirtualAutopilotInterface.VasStates(VasStateType.SAFE_HOLD));
                                    log.Info("Virtual Autopilot is in " + GlobalVasStructure.vas_States_Manager.VasCurrentState + " mode.");
                                }
                                else
                                {
                                    log.Info("Bad state transition: The VAS can not change to " + vasst);
                                }

                                break;
                            #endregion

                            #region SAFE RETURN
                            case VasStateType.SAFE_RETURN:
                                if (GlobalVasStructure.vas_States_Manager.toSafeReturn())
                                {
                                    GlobalVasStructure.vas_States_Manager.VasCurrentState = vasst;
                                    GlobalVasStructure.vas_States_Manager.NextState = vasst.GetVasStateType();
                                    ap.ChangeState(new VirtualAutopilotInterface.VasStates(VasStateType.SAFE_RETURN));
                                    log.Info("Virtual Autopilot is in " + GlobalVasStructure.vas_States_Manager.VasCurrentState + " mode.");
                                }
                                else
                                {
                                    log.Info("Bad state transition: The VAS can not change to " + vasst);
                                }

                                break;
                            #endregion

                            #region SAFE LAND
                            case VasStateType.SAFE_LAND:
                                if (GlobalVasStructure.vas_States_Manager.toSafeLand())
                                {
                                    GlobalVasStructure.vas_States_Manager.VasCurrentState = vasst;
                                    GlobalVasStructure.vas_States_Manager.NextState = vasst.GetVasStateType();
                                    ap.ChangeState(new VirtualAutopilotInterface.VasStates(VasStateType.SAFE_LAND));
                                    log.Info("Virtual Autopilot is in " + GlobalVasStructure.vas_States_Manager.VasCurrentState + " mode.");
                                }
                                else
                                {
                                    log.Info("Bad state transition: The VAS can not change to " + vasst);
                                }

                                break;
                            #endregion

                            #region SAFE REACTION
                            case VasStateType.SAFE_REACTION:
                                if (GlobalVasStructure.vas_States_Manager.toSafeReaction())
                                {
                                    GlobalVasStructure.vas_States_Manager.VasCurrentState = vasst;
                                    GlobalVasStructure.vas_States_Manager.NextState = vasst.GetVasStateType();
                                    ap.ChangeState(new VirtualAutopilotInterface.VasStates(VasStateType.SAFE_REACTION));
                                    log.Info("Virtual Autopilot is in " + GlobalVasStructure.vas_States_Manager.VasCurrentState + " mode.");
                                }
                                else
                                {
                                    log.Info("Bad state transition: The VAS can not change to " + vasst);
                                }

                                break;
                            #endregion

                            #region MANUAL
                            case VasStateType.MANUAL:
                                if (GlobalVasStructure.vas_States_Manager.toManual())
                                {
                                    GlobalVasStructure.vas_States_Manager.VasCurrentState = vasst;
                                    GlobalVasStructure.vas_States_Manager.NextState = vasst.GetVasStateType();
                                    ap.ChangeState(new VirtualAutopilotInterface.VasStates(VasStateType.MANUAL));
                                    log.Info("Virtual Autopilot is in " + GlobalVasStructure.vas_States_Manager.VasCurrentState + " mode.");
                                }
                                else
                                {
                                    log.Info("Bad state transition: The VAS can not change to " + vasst);
                                }

                                break;
                            #endregion

                        }

                        break;
                    #endregion

                    #region Ground settings
                    case "groundStationPos":
                        break;

                    case "qnhGround":
                        break;

                    case "gndLevel":
                        break;

                    case "maxTimeMission":
                        break;
                    #endregion

                    #region Deflection surfaces
                    case "deflectionSurfaceControl":

                        // The cast runs before the state switch, so a payload of the wrong type
                        // throws even in states that would ignore the command.
                        SetDeflecSurfCont d = (SetDeflecSurfCont)value;
                        // Control-surface inputs reach the autopilot only in MANUAL, MANUAL_LAND,
                        // MANUAL_NAVIGATION, MANUAL_TAKEOFF, MANUAL_TAXI and PARKING. In every
                        // other state the input is dropped without any log entry.
                        switch (GlobalVasStructure.vas_States_Manager.VasCurrentState.GetVasStateType())
                        {
                            case VasStateType.AUTO_LAND:
                                break;

                            case VasStateType.AUTO_TAKEOFF:
                                break;

                            case VasStateType.AUTO_TAXI:
                                break;

                            case VasStateType.DIRECTED:
                                break;

                            case VasStateType.HOLD:
                                break;

                            // The case labels list every state explicitly, so the modes that
                            // receive manual input are easy to audit; a state not listed also
                            // falls through with nothing done.
                            case VasStateType.MANUAL:
                                ap.ManualNavigation(d);

                                break;

                            case VasStateType.MANUAL_LAND:
                                ap.ManualNavigation(d);
                                break;

                            case VasStateType.MANUAL_NAVIGATION:
                                ap.ManualNavigation(d);
                                break;

                            case VasStateType.MANUAL_TAKEOFF:
                                ap.ManualNavigation(d);
                                break;

                            case VasStateType.MANUAL_TAXI:
                                ap.ManualNavigation(d);
                                break;

                            case VasStateType.WAYPOINT_NAVIGATION:
                                break;

                            case VasStateType.LAND_ABORT:
                                break;

                            case VasStateType.LAND_PATTERN:
                                break;

                            case VasStateType.OFFLINE:
                                break;

                            case VasStateType.PARKING:
                                ap.ManualNavigation(d);
                                break;

                            case VasStateType.SAFE_HOLD:
                                break;

                            case VasStateType.SAFE_LAND:
                                break;

                            case VasStateType.SAFE_REACTION:
                                break;

                            case VasStateType.SAFE_RETURN:
                                break;


                        }
                        break;
                    #endregion

                    #region New UAV speed
                    case "newUavSpeed":
                        // The speed is stored in the global area first, so the last commanded
                        // value stays readable after the send; only True_speed is forwarded to the
                        // autopilot.
                        GlobalVasStructure.parameters.newAirSpeed = (Speed)value;

                        ap.SendIAS(GlobalVasStructure.parameters.newAirSpeed.True_speed); //Sends new hold speed to the autopilot
                        break;
                    #endregion

                    #region New UAV altitude
                    case "newUavAltitude":
                        // The whole Altitude is stored, but only trueAltitude is sent as the new
                        // hold altitude.
                        GlobalVasStructure.newAltitude = (Altitude)value;

                        ap.SendALT(GlobalVasStructure.newAltitude.trueAltitude);  //Sends new hold altitude to the autopilot
                        break;
                    #endregion

                    #region New UAV bearing
                    case "newUavBearing":
                        // The whole Bearing is stored, but only its bearing value is sent as the
                        // new hold heading.
                        GlobalVasStructure.newBearing = (Bearing)value;


                        ap.SendBRG(GlobalVasStructure.newBearing.bearing);  //Sends new hold bearing to the autopilot
                        break;
                    #endregion

                    #region New UAV Main Runway
                    case "newMainRwy":
                        // The runway is stored, sent to the autopilot and then published, so the
                        // MainRwy value on the network follows the one already given to the
                        // autopilot.
                        GlobalVasStructure.NewMainRwy = (Runway)value;

                        ap.SendRWY((Runway)value);
                        publisher.MainRwy((Runway)value);
                        
                        break;
                    #endregion

                    #region New UAV Alternative Runway
                    case "newAltRwy":
                        // The alternative runway is only stored; it is neither sent to the
                        // autopilot nor published.
                        GlobalVasStructure.NewAltRwy = (Runway)value;
                        break;
                    #endregion

                    #region Clean FP queue
                    case "clearWps":
                        // The payload must be an int; its meaning is decided by
                        // WPAdministrator.ClearWPs. The ClearVAS function calls the same method
                        // with 1.
                        wpadmin.ClearWPs((int)value);

                        break;
                    #endregion

                    #region Discard wp
                    case "DiscardWP":

                        // The payload must be an id_wp identifying the waypoint to drop.
                        wpadmin.DiscardWp((id_wp)value);

                        break;
                    #endregion

                    #region Skip leg
                    case "skipLeg":
                        break;
                    #endregion

                    #region Change Navigation Queue
                    case "ChangeNavigationQueue":


                        // The flag is stored before the publisher is called, so the value is
                        // already updated when NavigationQueue publishes.
                        GlobalVasStructure.NavigationQueue = (bool)value;

                        publisher.NavigationQueue();

                        break;
                    #endregion
                }

            }

        }




        /// <summary>
        /// This function treates the functions recived from other services.
        /// </summary>
        /// <param name="name">Function identification.</param>
        /// <param name="parameters">Parameters of the function.</param>
        /// <returns></returns>
        public object FunctionCall(string name, object[] parameters)
        {


            // Function names use the same "ident.name" form as variables; a name without a dot
            // throws on str[1].
            string[] str = name.Split('.');

            if (str[0] == GlobalVasStructure.vassettings.ident.ToString())
            {

                switch (str[1])
                {
                    case "ClearVAS":

                        // ClearVAS has the same effect as setting clearWps to 1.
                        wpadmin.ClearWPs(1);

                        break;
                }
            }

            // Always returns null, whether or not the name matched, so a caller cannot tell
            // whether the call was handled.
            return null;
        }



        public ServiceDescription GetDescription()
        {
            // The settings XML is read first because every name below is prefixed with
            // vassettings.ident, and the ident comes from that file.
            GlobalVasStructure.vassettings.StartReadingXML();
            ServiceDescription sd = new ServiceDescription();
            sd.Name = "Virtual Autopilot System Lite";
            sd.Description = "This service provides the VAS from the autopilot to the rest of the network.";
            // The array size must equal the number of entries filled in below, indices 0 to 12.
            // Adding a published variable means raising this count, or the extra index throws
            // IndexOutOfRangeException.
            sd.Variables = new VariableDescription[13];

            sd.Variables[0] = new VariableDescription();
            // These are the outgoing telemetry names other services subscribe to; a rename here
            // must match the names the publisher sends.
            sd.Variables[0].Name = GlobalVasStructure.vassettings.ident + ".uavangles";

            sd.Variables[1] = new VariableDescription();
            sd.Variables[1].Name = GlobalVasStructure.vassettings.ident + ".uavacceleration";

            sd.Variables[2] = new VariableDescription();
            sd.Variables[2].Name = GlobalVasStructure.vassettings.ident + ".uavrateturn";

            sd.Variables[3] = new VariableDescription();
            sd.Variables[3].Name = GlobalVasStructure.vassettings.ident + ".uavposition";

            sd.Variables[4] = new VariableDescription();
            sd.Variables[4].Name = GlobalVasStructure.vassettings.ident + ".uavspeed";

            sd.Variables[5] = new VariableDescription();
            sd.Variables[5].Name = GlobalVasStructure.vassettings.ident + ".airspeed";

            sd.Variables[6] = new VariableDescription();
            sd.Variables[6].Name = GlobalVasStructure.vassettings.ident + ".windestimated";

            sd.Variables[7] = new VariableDescription();
            sd.Variables[7].Name = GlobalVasStructure.vassettings.ident + ".missiontime";

            sd.Variables[8] = new VariableDescription();
            sd.Variables[8].Name = GlobalVasStructure.vassettings.ident + ".vasstate";


            sd.Variables[9] = new VariableDescription();
            sd.Variables[9].Name = GlobalVasStructure.vassettings.ident + ".bearing";

            sd.Variables[10] = new VariableDescription();
            sd.Variables[10].Name = GlobalVasStructure.vassettings.ident + ".MainRwy";

            sd.Variables[11] = new VariableDescription();
            sd.Variables[11].Name = GlobalVasStructure.vassettings.ident + ".NavigationQueue";


            sd.Variables[12] = new VariableDescription();
            sd.Variables[12].Name = GlobalVasStructure.vassettings.ident + ".CurrentWaypoint";

            // Only ClearVAS is advertised, matching the single case handled in FunctionCall.
            sd.Functions = new FunctionDescription[1];

            sd.Functions[0] = new FunctionDescription();
            sd.Functions[0].Name = GlobalVasStructure.vassettings.ident + ".ClearVAS";
            sd.Functions[0].Description = "Clears all VAS queues";


            return sd;


        }


        /// <summary>
        /// Run process of the Virtual Autopilot. This function starts the Virtual Autopilot.
        /// </summary>
        public void Run()
        {
            // The flight-plan cleaning thread is created but not started here, and threadActive is
            // set false, so the queue treats cleaning as idle until something else starts it.
            SThreadClearFP = new ThreadStart(GlobalVasStructure.fpmqueue.CleanFPfunction);
            ThreadClearFP = new Thread(SThreadClearFP);
            GlobalVasStructure.fpmqueue.threadActive = false;
           
            // The FlightGear implementation is the concrete autopilot. It is stored in the global
            // area so other code reaches the same instance as this service.
            GlobalVasStructure.autopilot = new VirtualAutopilotLite.FlightGear.FlightGear();
            ap = GlobalVasStructure.autopilot;
            // The service passes itself to the autopilot before wpadmin exists, so anything the
            // autopilot calls back on during Start cannot yet use wpadmin.
            ap.Start(this);

            wpadmin = new WPAdministrator();

            #region Starts vehicle in OFFLINE

            // The state type is set directly, bypassing the transition checks, because at start
            // there is no previous state to validate against.
            GlobalVasStructure.vas_States_Manager.VasCurrentState.vasStateType = VasStateType.OFFLINE;
            // The initial OFFLINE state is published so subscribers see a defined state before any
            // command arrives.
            publisher.CurrentState(new VirtualAutopilotInterface.VasStates(VasStateType.OFFLINE));

            #endregion
        }
    }


}
