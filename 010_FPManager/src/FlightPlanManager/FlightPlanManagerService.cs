/*
 * Connects a service container to one Controller for the flight plan manager. Start reads
 * waypoint-generation parameters from an XML file, points the controller's send and clear
 * delegates at the outgoing handler, registers the service and subscribes to ground-station events
 * and aircraft telemetry variables, all named with the PLATE_NUM prefix. Telemetry arrives through
 * VariableChanged and is cached in fields. EventFired forwards commands to the incoming handler,
 * sending an ACK code instead when telemetry is still missing. FunctionCall serves a waypoint
 * snapshot, and Stop unregisters the service and stops the controller.
 */
using System;
using Marea;
using FPManager;
using USAL;
using FlightPlanManagerInterface;
using System.IO;
using System.Xml.XPath;
using System.Collections.Generic;
using System.Reflection;
using log4net;

namespace FlightPlanManager
{
    public class FlightPlanManagerService : IService
    {
        /// <summary>
        /// Every subscribed and published name begins with this prefix; being const is what lets
        /// the switch statements use PLATE_NUM + "..." as case labels.
        /// </summary>
        public const string PLATE_NUM = "ECEPL.";
        
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		private IServiceContainer container;
        /// <summary>
        /// Each flag is set when its variable first arrives and is never cleared. uavspeed has no
        /// flag, so vect_speed can still be null when a command is forwarded.
        /// </summary>
        private bool pos_ready = false;
        private bool speed_ready = false;
        private bool angles_ready = false;

        private FlightPlanManagerOutgoing fpma_outgoing;
        private FlightPlanManagerIncoming fpma_incoming;
        /// <summary>
        /// Its SendWaypoint and ClearVAS delegates stay null until Start assigns them, so the
        /// consumer thread must not start before Start has run.
        /// </summary>
        private Controller gen_controller = new Controller();

        private Position pos;
        private Speed speed;
        private VectorSpeed vect_speed;
        private Angles angles;

        /// <summary>
        /// Each setting is taken from the first node with that name anywhere in the document. The
        /// capability text is trimmed and must be exactly FO_DF or FB_TF; any other value throws
        /// before any parameter is written to the shared WpGenParameters instance.
        /// </summary>
        public static void ReadConfigurationFromFile(Stream file_stream)
        {
            XPathDocument doc = new XPathDocument(file_stream);
            XPathNavigator nav = doc.CreateNavigator();

            FPManager.WpGenParameters.VasNavCapability capab;
            XPathNavigator node = nav.SelectSingleNode("//APNavigationCapabilities");
            switch (node.Value.Trim())
            {
                case "FO_DF":
                    capab = WpGenParameters.VasNavCapability.FO_DF;
                    break;
                case "FB_TF":
                    capab = WpGenParameters.VasNavCapability.FB_TF;
                    break;
                default:
                    throw new Exception("Invalid AP navigation capabilities specification.");
            }
            WpGenParameters.Instance.VasCapability = capab;

            WpGenParameters.Instance.TurnAngle = nav.SelectSingleNode("//TurnAngle").ValueAsDouble;
            WpGenParameters.Instance.RollFactor = nav.SelectSingleNode("//RollFactor").ValueAsDouble;
            WpGenParameters.Instance.MinWpDist = nav.SelectSingleNode("//MinimumWPDistance").ValueAsDouble;
        }

		/// <summary>
		/// The configuration file is opened relative to the current working directory. If it cannot
		/// be read, Start throws before the service registers or subscribes.
		/// </summary>
		public bool Start(IServiceContainer container)
		{
            log.Info("Flight Plan Manager service started");

            // Reads config and waypoint generation parameters
            using (Stream file_stream = File.Open(@"FlightPlanManagerConfiguration.xml", System.IO.FileMode.Open))
                ReadConfigurationFromFile(file_stream);

            // creates instances of outgoing and incoming service
            log.Info("Waypoint generation parameters read from file");

            fpma_outgoing = new FlightPlanManagerOutgoing();
			fpma_outgoing.container = container;
			fpma_outgoing.fpma_service = this;
            // These are assigned before any event is subscribed, so the controller has its
            // delegates before a StartWpGeneration event can start the consumer.
            gen_controller.SendWaypoint = fpma_outgoing.NewWaypoint;
            gen_controller.ClearVAS = fpma_outgoing.ClearVAS;
			
			container.RegisterService(this);
            this.container = container;

            // Incoming commands reach the same controller and outgoing handler as the delegates,
            // so replies and waypoints take one path.
            fpma_incoming = new FlightPlanManagerIncoming();
            fpma_incoming.fpma_outgoing = fpma_outgoing;
            fpma_incoming.gen_controller = gen_controller;

			//Suscribe to all the event from ground station
            container.SubscribeEvent(PLATE_NUM + "FlightPlanXML", this);
            container.SubscribeEvent(PLATE_NUM + "StartWpGeneration", this);
            container.SubscribeEvent(PLATE_NUM + "UpdateXML", this);
            container.SubscribeEvent(PLATE_NUM + "GoToLeg", this);
            container.SubscribeEvent(PLATE_NUM + "SetCondition", this);
            container.SubscribeEvent(PLATE_NUM + "Skip", this);

			//Suscribe to the variables from the native services
			container.SubscribeVariable(PLATE_NUM + "CurrentWaypoint", this);
            container.SubscribeVariable(PLATE_NUM + "uavposition", this);
            container.SubscribeVariable(PLATE_NUM + "uavspeed", this);
            container.SubscribeVariable(PLATE_NUM + "airspeed", this);
            container.SubscribeVariable(PLATE_NUM + "uavangles", this);

			return true;
		}
            		
		public bool Stop(IServiceContainer container)
		{
			container.UnregisterService(this);
			// The consumer takes waypoints from the generator every Controller shares: it must end
			// with the service.
			gen_controller.Stop();

            log.Info("Flight Plan Manager service stopped");

			return true;
		}

        /// <summary>
        /// Handles input variables
        /// </summary>
        public void VariableChanged(string id, object value)
		{
			// CurrentWaypoint uses a direct cast, so a value of another type throws. The telemetry
			// cases use 'as', so a value of the wrong type stores null but still sets its ready
			// flag.
			switch (id)
			{
                // This is the notification that a waypoint has been reached. It is handed over
                // unchanged, and the incoming handler relates it to the controller's sent queue.
                case PLATE_NUM + "CurrentWaypoint":
                    fpma_incoming.CurrentWaypointProcessing((id_wp)value);
                    break;
                case PLATE_NUM + "uavposition":
                    pos_ready = true;
                    pos = value as Position;
                    break;
                case PLATE_NUM + "airspeed":
                    speed_ready = true;
                    speed = value as Speed;
                    break;
                case PLATE_NUM + "uavspeed":
                    vect_speed = value as VectorSpeed;
                    break;
                case PLATE_NUM + "uavangles":
                    angles_ready = true;
                    angles = value as Angles;
                    break;
			}
		}

		/// <summary>
        /// Handles fired events
        /// </summary>
		public void EventFired(string id, object value)
		{
            switch (id)
			{
                // Flight plan loading, leg jumps and skips all need the last known position, speed
                // and angles. Until all three have arrived once, a command-specific ACK code is
                // sent instead.
                case PLATE_NUM + "FlightPlanXML":
                    if (!pos_ready || !angles_ready || !speed_ready)
                        fpma_outgoing.FlightPlanManagerACK(104);
                    else
                        fpma_incoming.FlightPlanReceived(value as string, angles, speed, pos);
                    break;
                case PLATE_NUM + "StartWpGeneration":
                    fpma_incoming.StartWpGeneration();
					break;
                case PLATE_NUM + "UpdateXML":
                    fpma_incoming.UpdateXMLReceived(value as string);
					break;
                case PLATE_NUM + "GoToLeg":
                    if (!pos_ready || !angles_ready || !speed_ready)
                        fpma_outgoing.FlightPlanManagerACK(501);
                    else
                        fpma_incoming.GotoLeg(value as LegId, angles, speed, pos);
					break;
                case PLATE_NUM + "SetCondition":
                    // The condition is handled whether telemetry is ready or not. Only its id and
                    // result are passed on.
                    SetCondition cond = value as SetCondition;
                    fpma_incoming.SetCondition(cond.condId, cond.condRes);
					break;
                case PLATE_NUM + "Skip":
                    if (!pos_ready || !angles_ready || !speed_ready)
                        fpma_outgoing.FlightPlanManagerACK(601);
                    else
                        fpma_incoming.Skip(angles, speed, pos);
					break;
			}
		}

		/// <summary>
		/// Handles remote procedure calls
		/// </summary>
		public object FunctionCall(string id, object[] parameters)
		{
            // Parameters are ignored, and an unknown id falls through to return null.
            switch (id)
			{
                case PLATE_NUM + "GetAllWaypoints":
                    // This blocks while the controller puts its consumer on standby. It snapshots
                    // the sent queue first and then the generator queue, leaving out deleted and
                    // fake waypoints, so the list is in flight order.
                    List<LiveWaypoint> l = gen_controller.GetAllWaypoints();
                    List<USAL.Waypoint> usal_wp = new List<USAL.Waypoint>();
                    foreach (LiveWaypoint lw in l)
                        usal_wp.Add(USALConvert.ToWaypoint(lw.Waypoint));
                    // An array: the container's coder carries no generic list to another node.
                    return usal_wp.ToArray();
                    
			}
			return null;
		}

        /// <summary>
        /// Returns the description of the service
        /// </summary>
        public ServiceDescription GetDescription()
		{
			// Only what is listed here is published by the container for this service. The three
			// events and one function listed match the names the outgoing side fires and
			// FunctionCall answers.
			ServiceDescription description = new ServiceDescription();

            description.Name = "Flight Plan Manager Service";
			description.Description = "This service logs in console the GPS position of the aircraft (implemented with events).";

			// ClearVAS is the VAS's function, which this service calls: the container publishes
			// what is listed here, and a ClearVAS listed here would be served by this service.
			description.Events = new EventDescription[3];
			description.Events[0] = new EventDescription();
            description.Events[0].Name = PLATE_NUM + "newWp";
			description.Events[0].Description = "Contains the waypoint information";

			description.Events[1] = new EventDescription();
            description.Events[1].Name = PLATE_NUM + "FlightPlanManagerACK";
			description.Events[1].Description = "Flight Plan Manager error messages.";

			description.Events[2] = new EventDescription();
            description.Events[2].Name = PLATE_NUM + "CurrentLeg";
			description.Events[2].Description = "Execution of a new leg/stage has started.";

            // The single parameter entry declares GetAllWaypoints to callers. FunctionCall reads
            // no parameters.
            description.Functions = new FunctionDescription[1];
            description.Functions[0] = new FunctionDescription();
            description.Functions[0].Name = PLATE_NUM + "GetAllWaypoints";
            description.Functions[0].parameters = new ParameterDescription[1];
            description.Functions[0].parameters[0] = new ParameterDescription();
            description.Functions[0].parameters[0].Name = "null";
            description.Functions[0].ReturnType = "USAL.Waypoint[]";

			return description;
		}
        
	}
}
