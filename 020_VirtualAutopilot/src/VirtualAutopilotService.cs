using System;
using System.Threading;
using System.Windows.Forms;
using log4net;
using System.Reflection;
using Marea;
using USAL;
using VirtualAutopilotInterface;

namespace VirtualAutopilot
{
    /// <summary>
    /// The Virtual Autopilot System: routes the variables and events it subscribes (names prefixed
    /// with the ident of VASSettings.xml) to the autopilot back end, the waypoint administrator and the
    /// global area, and publishes through the publisher. The back end is the one ApProperties.xml's
    /// model names (see Run).
    /// </summary>
    public class VirtualAutopilotService : IService
    {
        IServiceContainer container;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public bool end;
        WPAdministrator wpadmin;
        public Publisher publisher = Publisher.getInstance();
        /// <summary>
        /// The back end's ListenAP; started on each accepted CONFIGURE_AND_CHECK, ended on OFFLINE and Stop.
        /// </summary>
        public Thread ThTelemetry;
        /// <summary>
        /// The console's message loop, one for the process (the console belongs to the global area).
        /// </summary>
        static Thread ThConsole;
        IAutopilot ap;
        GlobalArea_VAS GlobalVasStructure = GlobalArea_VAS.getInstance();

        /// <summary>
        /// Starts the Virtual Autopilot. (States to OFFLINE)
        /// </summary>
        public bool Start(IServiceContainer container)
        {
            log.Info("Virtual Autopilot Service started");
            container.RegisterService(this);
            this.container = container;
            end = false;

            string ident = GlobalVasStructure.vassettings.ident;
            container.SubscribeVariable(ident + ".ChangeVasState", this);
            container.SubscribeVariable(ident + ".deflectionSurfaceControl", this);
            container.SubscribeEvent(ident + ".newWp", this);
            container.SubscribeVariable(ident + ".newMainRwy", this);
            container.SubscribeVariable(ident + ".clearWps", this);
            container.SubscribeVariable(ident + ".DiscardWP", this);
            container.SubscribeVariable(ident + ".newUavSpeed", this);
            container.SubscribeVariable(ident + ".newUavAltitude", this);
            container.SubscribeVariable(ident + ".newUavBearing", this);
            container.SubscribeVariable(ident + ".ChangeNavigationQueue", this);

            publisher.Add_container(container);
            ShowConsole();
            Run();
            return true;
        }

        /// <summary>
        /// Stops the Virtual Autopilot.
        /// </summary>
        public bool Stop(IServiceContainer container)
        {
            end = true;
            // The listener ends before the back end closes the link it reads.
            if (ThTelemetry != null)
            {
                ThTelemetry.Abort();
                ThTelemetry.Join(5000);
            }
            ap.Stop();
            container.UnregisterService(this);
            log.Info("Virtual Autopilot Service stopped");
            return true;
        }

        public void EventFired(string id, object value)
        {
            string[] str = id.Split('.');
            if (str[0] == GlobalVasStructure.vassettings.ident && str[1] == "newWp")
            {
                Waypoint newWp = (Waypoint)value;
                // The waypoint queues change on the container's threads and in the back end's listener: one at a time.
                lock (GlobalVasStructure.fpmqueue)
                {
                    wpadmin.AddWP(newWp);
                    wpadmin.CheckifRepeated(newWp);
                }
            }
        }

        public void VariableChanged(string id, object value)
        {
            string[] str = id.Split('.');
            if (str[0] != GlobalVasStructure.vassettings.ident) return;

            switch (str[1])
            {
                case "ChangeVasState":
                    VasStates vasst = (VasStates)value;
                    VasStateType type = vasst.GetVasStateType();
                    if (!Allowed(type))
                    {
                        log.Info("Bad state transition: The VAS can not change to " + vasst);
                        break;
                    }
                    if (type == VasStateType.CONFIGURE_AND_CHECK)
                    {
                        GlobalVasStructure.appoperties.StartReadingXML();
                        GlobalVasStructure.uavproperties.StartReadingXML();
                    }
                    GlobalVasStructure.vas_States_Manager.VasCurrentState = vasst;
                    GlobalVasStructure.vas_States_Manager.NextState = type;
                    ap.ChangeState(new VasStates(type));
                    log.Info("Virtual Autopilot is in " + GlobalVasStructure.vas_States_Manager.VasCurrentState + " mode.");

                    if (type == VasStateType.CONFIGURE_AND_CHECK)
                    {
                        ThTelemetry = new Thread(Listen);
                        ThTelemetry.IsBackground = true;
                        ThTelemetry.Start();
                    }
                    else if (type == VasStateType.OFFLINE && ThTelemetry != null && ThTelemetry.IsAlive)
                    {
                        ThTelemetry.Abort();
                        log.Info("Virtual Autopilot Telemetry stopped");
                    }
                    break;

                case "deflectionSurfaceControl":
                    switch (GlobalVasStructure.vas_States_Manager.VasCurrentState.GetVasStateType())
                    {
                        case VasStateType.MANUAL:
                        case VasStateType.MANUAL_LAND:
                        case VasStateType.MANUAL_NAVIGATION:
                        case VasStateType.MANUAL_TAKEOFF:
                        case VasStateType.MANUAL_TAXI:
                        case VasStateType.PARKING:
                            ap.ManualNavigation((SetDeflecSurfCont)value);
                            break;
                    }
                    break;

                case "newUavSpeed":
                    GlobalVasStructure.parameters.newAirSpeed = (Speed)value;
                    ap.SendIAS(GlobalVasStructure.parameters.newAirSpeed.True_speed);
                    break;

                case "newUavAltitude":
                    GlobalVasStructure.newAltitude = (Altitude)value;
                    ap.SendALT(GlobalVasStructure.newAltitude.trueAltitude);
                    break;

                case "newUavBearing":
                    GlobalVasStructure.newBearing = (Bearing)value;
                    ap.SendBRG(GlobalVasStructure.newBearing.bearing);
                    break;

                case "newMainRwy":
                    GlobalVasStructure.MainRwy = (Runway)value;
                    ap.SendRWY((Runway)value);
                    publisher.MainRwy((Runway)value);
                    break;

                case "clearWps":
                    lock (GlobalVasStructure.fpmqueue) wpadmin.ClearWPs((int)value);
                    break;

                case "DiscardWP":
                    lock (GlobalVasStructure.fpmqueue) wpadmin.DiscardWp((id_wp)value);
                    break;

                case "ChangeNavigationQueue":
                    GlobalVasStructure.NavigationQueue = (bool)value;
                    publisher.NavigationQueue();
                    break;
            }
        }

        /// <summary>
        /// The back end's listener. Its read ends in an exception when the link closes or the thread is
        /// aborted while it waits (OFFLINE, Stop): logged here, so that it does not end the process.
        /// </summary>
        private void Listen()
        {
            try
            {
                ap.ListenAP();
            }
            catch (Exception e)
            {
                if (!(e is ThreadAbortException)) log.Error("Virtual Autopilot Telemetry ended", e);
            }
        }

        /// <summary>
        /// Asks the states manager whether the VAS may change to this state.
        /// </summary>
        private bool Allowed(VasStateType type)
        {
            VAS_States_Manager m = GlobalVasStructure.vas_States_Manager;
            switch (type)
            {
                case VasStateType.OFFLINE: return m.toStop();
                case VasStateType.CONFIGURE_AND_CHECK: return m.toConfigureAndCheck();
                case VasStateType.PARKING: return m.toParking();
                case VasStateType.AUTO_TAXI: return m.toAutoTaxi();
                case VasStateType.MANUAL_TAXI: return m.toManualTaxi();
                case VasStateType.MANUAL_TAKEOFF: return m.toManualTakeOff();
                case VasStateType.AUTO_TAKEOFF: return m.toAutoTakeOff();
                case VasStateType.WAYPOINT_NAVIGATION: return m.toWaypointNavigation();
                case VasStateType.DIRECTED: return m.toDirected();
                case VasStateType.HOLD: return m.toHold();
                case VasStateType.MANUAL_NAVIGATION: return m.toManualNavigation();
                case VasStateType.LAND_PATTERN: return m.toLandPattern();
                case VasStateType.AUTO_LAND: return m.toAutoLand();
                case VasStateType.LAND_ABORT: return m.toLandAbort();
                case VasStateType.MANUAL_LAND: return m.toManualLand();
                case VasStateType.SAFE_HOLD: return m.toSafeHold();
                case VasStateType.SAFE_RETURN: return m.toSafeReturn();
                case VasStateType.SAFE_LAND: return m.toSafeLand();
                case VasStateType.SAFE_REACTION: return m.toSafeReaction();
                case VasStateType.MANUAL: return m.toManual();
                default: return false;
            }
        }

        public object FunctionCall(string name, object[] parameters)
        {
            string[] str = name.Split('.');
            if (str[0] == GlobalVasStructure.vassettings.ident && str[1] == "ClearVAS")
                lock (GlobalVasStructure.fpmqueue) wpadmin.ClearWPs(1);
            return null;
        }

        public ServiceDescription GetDescription()
        {
            GlobalVasStructure.vassettings.StartReadingXML();
            string ident = GlobalVasStructure.vassettings.ident;
            string[] names = { "uavangles", "uavacceleration", "uavrateturn", "uavposition", "uavspeed", "airspeed",
                "windestimated", "missiontime", "vasstate", "bearing", "MainRwy", "NavigationQueue", "CurrentWaypoint" };
            ServiceDescription sd = new ServiceDescription();
            sd.Name = "Virtual Autopilot System";
            sd.Description = "This service provides the VAS from the autopilot to the rest of the network.";
            sd.Variables = new VariableDescription[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                sd.Variables[i] = new VariableDescription();
                sd.Variables[i].Name = ident + "." + names[i];
            }
            sd.Functions = new FunctionDescription[1];
            sd.Functions[0] = new FunctionDescription();
            sd.Functions[0].Name = ident + ".ClearVAS";
            sd.Functions[0].Description = "Clears all VAS queues";
            return sd;
        }

        /// <summary>
        /// Creates the back end that ApProperties.xml's model names (1 FlightGear, 2 Paparazzi, 3 Rover,
        /// 4 AP04) and the waypoint administrator, and publishes OFFLINE.
        /// </summary>
        public void Run()
        {
            GlobalVasStructure.appoperties.StartReadingXML();
            switch (GlobalVasStructure.appoperties.model)
            {
                case 1: GlobalVasStructure.autopilot = new FlightGear.FlightGear(); break;
                case 2: GlobalVasStructure.autopilot = new Paparazzi._Paparazzi(); break;
                case 3: GlobalVasStructure.autopilot = new Rover.Rover(); break;
                case 4: GlobalVasStructure.autopilot = new Ap04Layer(); break;
                default: throw new ArgumentException("ApProperties.xml: model " + GlobalVasStructure.appoperties.model + " names no autopilot");
            }
            ap = GlobalVasStructure.autopilot;
            ap.Start(this);

            wpadmin = new WPAdministrator();

            GlobalVasStructure.vas_States_Manager.VasCurrentState = new VasStates(VasStateType.OFFLINE);
            publisher.CurrentState(new VasStates(VasStateType.OFFLINE));
        }

        /// <summary>
        /// Shows the queue console on a thread of its own (the first start of the process only).
        /// </summary>
        private void ShowConsole()
        {
            if (ThConsole != null) return;
            VasConsolev1 console = GlobalVasStructure.VasConsole;
            ThConsole = new Thread(() => Application.Run(console));
            ThConsole.SetApartmentState(ApartmentState.STA);
            ThConsole.IsBackground = true;
            ThConsole.Start();
        }
    }
}
