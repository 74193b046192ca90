/*
 * Holds one shared instance that stores the latest aircraft telemetry, the pending waypoints, and
 * the application's windows and settings. It relays values between the service container and the
 * UI components. Values arrive through SetVariableChange and SetEventFired, where they are either
 * stored or forwarded as events. They are read back through properties whose getters lock on the
 * instance. Subscriptions and publications reach the container under the configured plate prefix,
 * so Container and Service must be assigned before any subscribe, unsubscribe or publish call.
 * RunApplication picks the window type from the AppMode setting and starts it on its own STA
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using IcarusControls.WPF.MapControl;

using USAL;
using Marea;

using VirtualAutopilotInterface;
using IcarusControls.WPF;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace FlightMonitor
{
    /// <summary>
    /// This class is used to automatically share information between components. 
    /// It receives data from the virtual autopilot and re-shares it with all who wants. 
    /// Also, it is used to store application data and system state information.
    /// </summary>

    #region ExchangeArea
    public class ExchangeArea
    {
        #region Attributes
        /// <summary>
        /// The single shared instance, created lazily by GetInstance on its first call.
        /// </summary>
        protected static ExchangeArea area = null;

        /// <summary>
        /// Raised by SetEventFired with every event id and payload it receives, after any new
        /// waypoint has been stored.
        /// </summary>
        public event EventFired serviceEventFired;
        /// <summary>
        /// Raised when a vasstate value arrives; the sender is this instance and the arguments are
        /// VasStateArgs.
        /// </summary>
        public event EventHandler ChangeVasState;
        /// <summary>
        /// Raised with the waypoint taken from WaypointList when a CurrentWaypoint change matches
        /// one of its legs.
        /// </summary>
        public event SendWaypoint NewWaypointRecived;
        public event ComponentStatus NewComponentStatusUpdate;

        public delegate void ComponentStatus(Alarms alarm, int status);
        public delegate void SendWaypoint(Waypoint wp);

        private Xmlconfig programSettings;
        private Angles angles;
        private SettingsManagment settingsManagment;
        private int appMode;
        private Position positiont;
        private Speed speed;
        private WindEstimated windEstimated;
        private Acceleration uavAcceleration;
        private IService service;
        private IServiceContainer container;
        private SecondaryWindows secondaryWindows;
        private MainWindows mainWindows;
        private String uavPlate;

        /// <summary>
        /// Last waypoint matched by a CurrentWaypoint change; by then it has already been removed
        /// from waypointList.
        /// </summary>
        private Waypoint currentWaypoint;
        /// <summary>
        /// Pending waypoints, filled by newWp events and drained as CurrentWaypoint changes name
        /// them.
        /// </summary>
        private List<Waypoint> waypointList;
        #endregion Attributes

        #region Properties

        public MainWindows MainWindows
        {
            get
            {
                // Getters lock on the instance, so a read waits for any SetVariableChange in
                // progress; the setters do not lock.
                lock (this)
                {
                    return mainWindows;
                }
            }
            set { mainWindows = value; }
        }

        public List<Waypoint> WaypointList
        {
            get
            {
                lock (this)
                {
                    return waypointList;
                }
            }
            set { waypointList = value; }
        }

        public SecondaryWindows SecondaryWindows
        {
            get
            {
                lock (this)
                {
                    return secondaryWindows;
                }
            }
            set { secondaryWindows = value; }
        }

        /// <summary>
        /// The plate from the settings plus a trailing dot, used as the prefix on every subscribed
        /// and published name; it is empty if the config could not be loaded.
        /// </summary>
        public string UavPlate
        {
            get
            {
                lock (this)
                {
                    return uavPlate;
                }
            }
        }

        /// <summary>
        /// Set only by RunApplication, so it reads 0 until that has run.
        /// </summary>
        public int AppMode
        {
            get
            {
                lock (this)
                {
                    return appMode;
                }
            }
        }

        public Xmlconfig ProgramSettings
        {
            get
            {
                lock (this)
                {
                    return programSettings;
                }

            }
            set { programSettings = value; }
        }

        public SettingsManagment SettingsManagment
        {
            get { return settingsManagment; }
            set { settingsManagment = value; }
        }

        public Angles Angles
        {
            get
            {
                lock (this)
                {
                    return angles;
                }
            }
        }

        public Position Position
        {
            get
            {
                lock (this)
                {
                    return positiont;
                }
            }
        }

        public Speed Speed
        {
            get
            {
                lock (this)
                {
                    return speed;
                }
            }
        }

        public Waypoint CurrentWaypoint
        {
            get { return currentWaypoint; }
            set { currentWaypoint = value; }
        }

        public Acceleration Acceleration
        {
            get
            {
                lock (this)
                {
                    return uavAcceleration;
                }
            }
        }

        public WindEstimated WindEstimated
        {
            get
            {
                lock (this)
                {
                    return windEstimated;
                }
            }
        }

        public IServiceContainer Container
        {
            get
            {
                lock (this)
                {
                    return container;
                }
            }
            set { container = value; }
        }

        public IService Service
        {
            get
            {
                lock (this)
                {
                    return service;
                }
            }
            set { service = value;}
        }

        #endregion Properties

        #region ExchangeAreaMethods
        
        /// <summary>
        /// Full names already subscribed, shared by variables and events, so that a repeated
        /// request is not sent to the container again.
        /// </summary>
        private List<String> subscriptions = new List<String>();

        private ExchangeArea()
        {
            try
            {
                // Create config file
                programSettings = new Xmlconfig("FlighMonitorConfigurations.xml", true);
                // Example: a UAVPlate of X gives X., so the uavposition variable is subscribed as
                // X.uavposition.
                uavPlate = programSettings.Settings["UAVPlate"].Value + ".";

                waypointList = new List<Waypoint>();
            }
            catch
            {
                // Any failure while loading settings ends here, including a missing UAVPlate
                // entry, and the prefix is left empty.
                LogTerminal.NewErrorMessage("Error to load Config file, Check Settings");
                uavPlate = String.Empty;
            }
        }
 
        public static ExchangeArea GetInstance()
        {
            // Creates the instance on first use; later calls return the same one.
            if (area == null)
                area = new ExchangeArea();
               
            return area;
        }

        /// <summary>
        /// Stores an incoming value by the second dot-separated part of its id, so X.airspeed lands
        /// in speed. Unknown names match no case and are ignored, and an id without a dot throws
        /// inside the try and is dropped silently.
        /// </summary>
        public void SetVariableChange(String id , Object obj)
        {
           
            try
            {  
                // Holding the lock while storing keeps the property getters from reading
                // mid-update; the event handlers raised below also run inside this lock.
                lock (this)
                {
                    String[] info = id.Split('.');

                    switch (info[1])
                    {
                        case "uavposition":
                            {
                                // The as operator stores null when obj is of another type, and the
                                // getters then return that null.
                                positiont = obj as Position;
                            } break;
                        case "uavangles":
                            {
                                angles = obj as Angles;
                            } break;
                        case "airspeed":
                            {
                                speed = obj as Speed;
                            } break;
                        case "vasstate":
                            {
                                if (ChangeVasState != null)
                                {
                                    // Unlike the other cases, this one casts directly, so a value
                                    // that is not VasStates throws and is swallowed by the outer
                                    // catch. When no handler is attached, nothing is raised and
                                    // the change is not logged either.
                                    this.ChangeVasState.Invoke(this, new VasStateArgs() { vasState = ((VasStates)(obj)).GetVasStateType() });
                                    LogTerminal.NewMessage("Changed VAS state: " + ((VasStates)(obj)).GetVasStateType().ToString());
                                }
                            } break;
                        case "uavacceleration":
                            {
                                uavAcceleration = obj as Acceleration;
                            } break;
                        case "windestimated":
                            {
                                windEstimated = obj as WindEstimated;
                            } break;
                        case "CurrentWaypoint":
                            {
                                try
                                {
                                    // Finds the first pending waypoint whose leg id equals the
                                    // incoming id_wp leg. If none matches, First throws and the
                                    // inner catch leaves currentWaypoint and the list unchanged.
                                    currentWaypoint = WaypointList.First(x => x.id.id_leg == ((id_wp)obj).id_leg);
                                    // Because the waypoint is removed, a repeated change for the
                                    // same leg finds nothing unless a new waypoint with that leg
                                    // has been added since.
                                    WaypointList.Remove(currentWaypoint);

                                    if (NewWaypointRecived != null)
                                        NewWaypointRecived.Invoke(currentWaypoint);
                                }
                                catch { }
                            } break;
                    }   
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Logs an alarm for any status other than 100, then always forwards the pair to
        /// NewComponentStatusUpdate listeners. For example, status 100 is only forwarded, while
        /// status 0 is logged and forwarded.
        /// </summary>
        public void UpdateComponentStatus(Alarms alarm, int status)
        {
            //the current component send a state message = 100 if it's running
            if(status != 100)
                LogTerminal.NewMessage("New Alarm from " + alarm.ToString());
            
            if (NewComponentStatusUpdate != null)
                NewComponentStatusUpdate.Invoke(alarm, status);
        }

        /// <summary>
        /// Subscribes this Service to the plate-prefixed variable, skipping any name already
        /// recorded in subscriptions.
        /// </summary>
        public void SubscriveVariable(VariableList name)
        {
            if (!subscriptions.Contains(uavPlate + name.ToString()))
            {
                subscriptions.Add(uavPlate + name.ToString());
                container.SubscribeVariable(uavPlate + name.ToString(), this.Service);
            }
        }

        /// <summary>
        /// Passes id to the container unchanged, so the caller must supply any plate prefix;
        /// PublishVariable adds it instead.
        /// </summary>
        public void SendVariableChange(String id , Object obj)
        {
            container.VariableChange(id , obj);
        }

        public void UnSubscriveVariable(VariableList name)
        {
            // Uses the same prefixed name that SubscriveVariable builds.
            container.UnsubscribeVariable(uavPlate + name.ToString(), this.Service);
        }

        public void PublishVariable(VariableList variable, Object obj)
        {
            container.VariableChange(uavPlate + variable.ToString(), obj);
        }

        public void RunApplication()
        {
            try
            {
                // A missing or non-numeric AppMode falls back to mode 1, and so do settings that
                // failed to load.
                appMode = Convert.ToInt32(area.ProgramSettings.Settings["AppMode"].Value);
            }
            catch
            {
                appMode = 1;
                LogTerminal.NewErrorMessage("Error to load Application Mode, Loaded Lite Mode");
            }

            // Mode 1 opens SecondaryWindows, and every other value opens MainWindows.
            Thread t = new Thread(() =>
            {
                if (appMode == 1)
                {
                    // With no WPF Application yet, a new one is created on this thread, and Run
                    // blocks the thread for as long as the window's message loop runs.
                    if (Application.Current == null)
                    {
                        Application app = new Application();
                        app.Run(new SecondaryWindows());
                    }
                    else
                    {
                        Application app = Application.Current;
                        // An existing Application owns its dispatcher thread, so the window is
                        // created and shown there through BeginInvoke rather than on this new
                        // thread.
                        app.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)
                            delegate()
                            {
                                SecondaryWindows sw = new SecondaryWindows();
                                sw.Show();
                            });
                    }
                }
                else
                {
                    if (Application.Current == null)
                    {
                        Application app = new Application();
                        app.Run(new MainWindows());
                    }
                    else
                    {
                        Application app = Application.Current;
                        app.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)
                            delegate()
                            {
                                MainWindows sw = new MainWindows();
                                sw.Show();
                            });
                    }
                }
            });
            // WPF windows and Application need a single-threaded apartment, and the apartment
            // state must be set before Start.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();              
        }

        public void SetEventFired(String id , Object obj)
        {
            // With plate X., the id X.newWp adds obj to the pending list; an obj that is not a
            // Waypoint is added as null.
            if (uavPlate + "newWp" == id)
                WaypointList.Add(obj as Waypoint);

            // Every event, newWp included, is forwarded only after that, so listeners already find
            // the new waypoint in WaypointList.
            if(serviceEventFired != null)
                serviceEventFired(id , obj);
        }

        /// <summary>
        /// Follows the same once-only rule as SubscriveVariable and shares its subscriptions list.
        /// </summary>
        public void SubscriveEvent(EventList name)
        {
            if (!subscriptions.Contains(uavPlate + name.ToString()))
            {
                subscriptions.Add(uavPlate + name.ToString());
                container.SubscribeEvent(uavPlate + name.ToString(), this.Service);
            }
        }

        #endregion ExchangeAreaMethods

    }
    #endregion ExchangeArea
}
