using System;
using System.Linq;
using Marea;
using System.Net.Sockets;
using System.Threading;
using System.Timers;
using eDEPManager;
using AsterixTranscoder;
using System.Reflection;
using log4net;
using log4net.Config;

namespace ADSBTransmitter
{
    public class ADSBTransmitter : IService
    {
        #region Variables

        /// <summary>
        /// Logging facility based on log4net <see cref="ILog"/> interface.
        /// </summary>
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Service container in which this service is registered.
        /// </summary>
        IServiceContainer container;

        /// <summary>
        /// ADSB-ES message to encode and send.
        /// </summary>
        CAT21Message ADSB_msg;

        /// <summary>
        /// This attribute tells to main program that ADSBTransmitter wants to finish.
        /// </summary>
        public bool end;
        
        /// <summary>
        /// Auxiliary thread.
        /// </summary>
        Thread th;

        /// <summary>
        /// Class which contains the actualized values of all variables
        /// of the UAS in both high and low states.
        /// </summary>
        GlobalArea_ADSBData GlobalArea;

        public bool ok = false;

        /// <summary>
        /// Timer that sends the ADS-B messages.
        /// </summary>
        System.Timers.Timer aTimer;

        /// <summary>
        /// UAV Platform ID
        /// </summary>
        string UAVPlate = "ECEPL100";

        #endregion Variables

        #region Methods

        /// <summary>
        /// Starts the ADS-B transmitter service
        /// </summary>
        /// <param name="container">
        /// Service container of type <see cref="IServiceContainer"/>
        /// </param>
        /// <returns>
        /// True: Everything goes alright
        /// False: Error at starting the service.
        /// </returns>
        public bool Start(IServiceContainer container)
        {
            log.Info("Virtual Autopilot Service started");
            container.RegisterService(this);
            this.container = container;
            
            this.end = false;
            
            eDEPManager.eDEPManager.GetInstance().OpeneDEP();
            
            this.GlobalArea = GlobalArea_ADSBData.GetInstance();
            // Only the part after the dot is matched in SetVariableChange, so these names must
            // keep the same suffixes as its cases.
            container.SubscribeVariable("ECEPL.uavposition", this);
            container.SubscribeVariable("ECEPL.uavangles", this);
            container.SubscribeVariable("ECEPL.airspeed", this);
            container.SubscribeVariable("ECEPL.uavrateturn", this);
            // Run returns at once; sending happens on timer threads, so Start returns true even
            // before any telemetry has arrived.
            Run();
            
            return true;
        }

        /// <summary>
        /// Stops the ADS-B transmitter service
        /// </summary>
        /// <param name="container">
        /// Service container of type <see cref="IServiceContainer"/>
        /// </param>
        /// <returns>
        /// True: Everything goes alright
        /// False: Error at stopping the service.
        /// </returns>
        public bool Stop(IServiceContainer container)
        {
            lock (this)
            {
                if (aTimer != null)
                    aTimer.Enabled = false;
            }
            container.UnregisterService(this);
            log.Info("ADSB Transmitter service stopped");
            eDEPManager.eDEPManager.GetInstance().CloseeDEP();
            return true;
        }

        /// <summary>
        /// Event fired on a message event
        /// </summary>
        /// <param name="id">
        /// Message identifier
        /// </param>
        /// <param name="value">
        /// Message value
        /// </param>
        public void EventFired(string id, object value)
        {
        }

        /// <summary>
        /// Value has changed
        /// </summary>
        /// <param name="id">
        /// Variable identifier
        /// </param>
        /// <param name="value">
        /// Actual variable value
        /// </param>
        public void VariableChanged(string id, object value)
        {
            this.GlobalArea.SetVariableChange(id, value);
            // Set after the first update of any variable; the other three may still be null, and
            // the timer then fails when it reads them.
            ok = true;
        }

        /// <summary>
        /// Function call
        /// </summary>
        /// <param name="name">
        /// Function name identifier
        /// </param>
        /// <param name="parameters">
        /// Function parameters
        /// </param>
        /// <returns>
        /// Object
        /// </returns>
        public object FunctionCall(string name, object[] parameters)
        {
            return null;
        }

        /// <summary>
        /// Retreives the plugin service description
        /// </summary>
        /// <returns>
        /// <see cref="ServiceDescription"/> object
        /// </returns>
        public ServiceDescription GetDescription()
        {
            ServiceDescription description = new ServiceDescription();
            description.Name = "ADSB Transmitter";
            description.Description = "This service creates ADS-B messages from the UAS telemetry and sends it via an UDP socket.";
            description.Variables = new VariableDescription[0];

            return description;
        }

        /// <summary>
        /// Starts a one second timer that sends the ADS-B messages
        /// </summary>
        public void Run()
        {
            aTimer = new System.Timers.Timer();
            aTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
            aTimer.Interval = 1000;
            aTimer.Enabled = true;
            // The aTimer field holds the timer, and Stop disables it.
        }
        private void OnTimedEvent(object source, ElapsedEventArgs e)
        {
            // Lock so that two timer ticks that overlap send their reports one at a time.
            lock (this)
            {
                if (ok && aTimer != null && aTimer.Enabled)
                {
                    ADSB_msg = new CAT21Message();

                    // Seconds elapsed since midnight.
                    ADSB_msg.SetTimeOfDay( System.DateTime.Now.TimeOfDay.TotalSeconds );
                    // Position and angles are held in radians and sent in degrees, e.g. 0.7 rad *
                    // 180 / pi = 40.107 degrees.
                    ADSB_msg.SetPositionCoordinates(GlobalArea.Position.Latitude * 180 / Math.PI, GlobalArea.Position.Longitude * 180 / Math.PI);
                    // Metres to feet, e.g. 1000 m / 0.3048 = 3280.8 ft.
                    ADSB_msg.SetGeometricAltitude(GlobalArea.Position.Altitude / 0.3048);
                    ADSB_msg.SetRollAngle(GlobalArea.Angles.Roll * 180 / Math.PI);
                    // The altitude is converted to feet, divided by 100 and rounded, e.g. 1000 m
                    // gives 33.
                    ADSB_msg.SetFlightLevel(Math.Round(GlobalArea.Position.Altitude / 0.3048 / 100));
                    // Ind_speed is divided by 1852, the number of metres in a nautical mile.
                    ADSB_msg.SetAirspeed(false, GlobalArea.Speed.Ind_speed / 1852);
                    // Metres per second to knots, cut to a whole number, e.g. 50 m/s * 1.94384 =
                    // 97.19, sent as 97.
                    ADSB_msg.SetTrueAirSpeed((int)(GlobalArea.Speed.True_speed * 1.94384));
                    ADSB_msg.SetMagneticHeading(GlobalArea.Angles.Yaw * 180 / Math.PI);
                    // The ground vector reuses the indicated speed and the yaw, the same values as
                    // the airspeed and heading above.
                    ADSB_msg.SetGroundVector(GlobalArea.Speed.Ind_speed / 1852, GlobalArea.Angles.Yaw * 180 / Math.PI);
                    ADSB_msg.SetTargetIdentification(UAVPlate);
                    ADSB_msg.SetTargetStatus(TargetStatus.eTargetStatus.NO_EMERGENCY_NOT_REPORTED);
                    ADSB_msg.SetEmitterCategory(EmitterCategory.eEmitterCategory.UAV);

                    eDEPManager.UdpManager.GetInstance().SendTo(ADSB_msg.CreateMessage());
                }
            }
        }

        #endregion Methods
    }
}
