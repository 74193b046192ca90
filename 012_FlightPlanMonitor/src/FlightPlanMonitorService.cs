/*
 * Hosts the flight plan monitor as a Marea service. Start registers it with the container,
 * subscribes to the manager's acknowledgement event, and launches Run on a new
 * single-threaded-apartment thread, as WPF windows require. Run publishes the service and
 * container through the ExchangeArea singleton. It then either creates its own WPF Application
 * running the map screen, or, when an Application already exists in the process, posts creation of
 * a new map screen to that application's dispatcher. Incoming events and telemetry variables are
 * forwarded to ExchangeArea, and Stop tears down whichever UI path Run chose, guided by ownsApp.
 */
using System;
using Marea;
using System.Threading;
using log4net;
using System.Reflection;


namespace FlightPlanMonitor
{
    public class FlightPlanMonitorService : Marea.IService
    {

        private IServiceContainer container;
        private Thread thread;
        private System.Windows.Application app;
        private ThreadStart threadStart;
        /// <summary>
        /// True until the first VariableChanged call completes, so only the first telemetry value
        /// is delayed.
        /// </summary>
        private bool isFirsVariable = true;
        /// <summary>
        /// Written in Run on the new thread and read by Stop on the caller's thread, hence
        /// volatile; it tells Stop whether this service created the Application and must shut down
        /// its dispatcher.
        /// </summary>
        private volatile bool ownsApp;

        public FlightPlanMonitorService()
        {
        }


        private void OpenClosedWindows(System.Windows.Window win, System.Windows.Application app)
        {
            app.Run(win);
        }


        // IService Members
        public void EventFired(string id, object value) {
            // Each id is tested independently, so an id matching none of these is ignored. The ACK
            // value is unboxed with a cast and must be an int, while the other payloads use 'as'
            // and arrive as null if their type differs.
            if (id == "ECEPL.FlightPlanManagerACK")
                ExchangeArea.getInstance().RecivedFPManagerACK((int)value);

            if (id == "ECEPL.CurrentLeg")
                ExchangeArea.getInstance().CurrentLeg(value as FlightPlanManagerInterface.LegId);
            if (id == "ECEPL.UpdateXML")
                ExchangeArea.getInstance().Up_CurrentUpdate = value as String;
            if (id == "ECEPL.SetCondition")
                ExchangeArea.getInstance().UP_CurrentCondition = value as FlightPlanManagerInterface.SetCondition; 

        }

        public object FunctionCall(string id, object[] parameters) {
            return null;
        }

        public ServiceDescription GetDescription(){
            ServiceDescription service= new ServiceDescription();
            service.Name = "FlightPlanMonitor Service";
            service.Description = "FlightPlanMonitor Service";
            // The array length is fixed at seven and every slot is filled below; adding an event
            // means raising the count as well.
            service.Events = new EventDescription[7];
            service.Events[0] = new EventDescription();
            service.Events[0].Name = "Storage.Load";
            service.Events[1] = new EventDescription();
            service.Events[1].Name = "ECEPL.FlightPlanXML";
            service.Events[2] = new EventDescription();
            service.Events[2].Name = "ECEPL.GoToLeg";
            service.Events[3] = new EventDescription();
            service.Events[3].Name = "ECEPL.StartWpGeneration";
            service.Events[4] = new EventDescription();
            service.Events[4].Name = "ECEPL.SetCondition";
            service.Events[5] = new EventDescription();
            service.Events[5].Name = "ECEPL.Skip";
            service.Events[6] = new EventDescription();
            service.Events[6].Name = "ECEPL.UpdateXML";             
            return service;
        }

        public bool Start(IServiceContainer container) {
            this.container = container;
            this.container.RegisterService(this);
            this.container.SubscribeEvent("ECEPL.FlightPlanManagerACK", this);
            // The apartment state is set before Start because it cannot be changed once the thread
            // runs.
            threadStart = new ThreadStart(Run);
            thread = new Thread(threadStart);
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return true;
        }

        public void Run() {

            ExchangeArea area = ExchangeArea.getInstance();
            area.service = this;
            area.container = container;

            // Only one WPF Application can exist per AppDomain, so this service creates one only
            // when none is present.
            if (System.Windows.Application.Current == null)
            {
                ownsApp = true;
                app = new System.Windows.Application();
                // Run blocks here, keeping this thread alive as the UI thread until the dispatcher
                // shuts down.
                app.Run(area.FPMoMapScreen);
            }
            else
            {
                app = System.Windows.Application.Current;
                // Windows of the shared application must be created on its dispatcher thread, so
                // the screen is built and shown there; this thread then returns and ends.
                app.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(
                        delegate()
                        {
                            area.FPMoMapScreen = new MapScreen();
                            area.FPMoMapScreen.Show();
                        }
                    ));
            }

        }

        /// <summary>
        /// When this service owns the Application, busy-waits until its dispatcher has shut down
        /// and only then aborts the UI thread; a shared Application only has the screen closed.
        /// </summary>
        public bool Stop(IServiceContainer container){
            System.Windows.Application current = app;
            if (current != null && ownsApp)
            {
                current.Dispatcher.BeginInvokeShutdown(System.Windows.Threading.DispatcherPriority.Normal);
                do { } while (!current.Dispatcher.HasShutdownFinished);
            }
            else if (current != null)
            {
                current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(
                        delegate()
                        {
                            if (ExchangeArea.getInstance().FPMoMapScreen != null)
                                ExchangeArea.getInstance().FPMoMapScreen.Close();
                        }
                    ));
            }
            // Reached on both paths: after the owned dispatcher has finished, or once the close
            // has only been posted. The service then leaves the container.
            thread.Abort();
            this.container.UnregisterService(this);
            return true;
        }

        public void VariableChanged(string id,object value)
        {
            // The first telemetry value waits one second before reaching ExchangeArea; later
            // values pass straight through.
            if(isFirsVariable) Thread.Sleep(1000);
            ExchangeArea area = ExchangeArea.getInstance();
            area.AddUavTelemetry(id,value);
            isFirsVariable = false;
        }
        delegate void OpenWindows(System.Windows.Window win,System.Windows.Application app);

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
