using System;
using System.Windows.Forms;
using Marea;
using USAL;
using VirtualAutopilotInterface;
using log4net;
using System.Reflection;
using System.Threading;

namespace CompactVAS
{
    /// <summary>
    /// Middleware service that publishes ECEPL.uavposition and ECEPL.uavangles, either from the
    /// live simulator or from a recorded file.
    /// </summary>
    public class CompactVASService: IService
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public IServiceContainer container;
        bool end;

        Thread th;

        /* Method that starts the service. The container is used to bind the service to the middleware.
        The container must be stored in a variable to be able to register the service, get variable values, 
        etc in other functions. */

        public bool Start(IServiceContainer container)
        {
            log.Info("CompactVAS service started");
           
            container.RegisterService(this);

            
            // This field must be set before the thread starts, because RunQueueConsole and
            // Data.Read publish through it.
            this.container = container;

            end = false;
            //Creates a new thread that launches the mode selection
            ThreadStart ts = new ThreadStart(Run);
            // Start returns at once. The menu and the chosen mode run on their own threads.
            th = new Thread(ts);
            th.Start();
            return true;
        }
        /* Method that stops the service. This method should end the created threads (if any), 
        and free all the resources used*/
        public bool Stop(IServiceContainer container)
        {
            // finaliza el thread creado
            

            end = true;
             // After Run has executed, th holds the STA menu and mode thread, not the thread
             // created in Start.
             th.Abort();

            // Frees what the chosen mode opened: the simulator links, then, once the thread has
            // ended, the recording and the replayed file.
            GlobalArea GA = GlobalArea.getInstance();
            GA.connections.Close();
            th.Join();
            if (GA.telemetrywriter != null) GA.telemetrywriter.Close();
            if (GA.telemetryreader != null) GA.telemetryreader.Close();

            log.Info("Virtual Autopilot Service stopped");
            return true;
        }
        /* Starts the thread that shows the mode menu and runs the selected mode */
        public void Run()                                                   
        {

            ThreadStart ts = new ThreadStart(RunQueueConsole);
            th = new Thread(ts);
            // The Windows Forms menu needs a single-threaded apartment thread.
            th.SetApartmentState(ApartmentState.STA);
            th.Start();


        }


        public void RunQueueConsole()
        {
            
           
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // A fault in a menu handler, such as a recording name with no file, is reported in the log
            // and the menu stays open for another choice (without a handler Mono ends the menu).
            Application.ThreadException -= ReportMenuFault;
            Application.ThreadException += ReportMenuFault;
            Menu menu = new Menu();
            // Application.Run blocks until the form closes. OK closes it after the mode is chosen
            // and, for modes 2 and 3, after a file is opened.
            Application.Run(menu);

          

            // Mode 1 is live flight, 2 is live flight with recording, and 3 is replay. Any other
            // value does nothing.
            switch (GlobalArea.getInstance().VASoperationalMode)
            {
                case 1:

                    container.VariableChange("ECEPL.vasstate", new VasStates(VasStateType.Ok, null));


                    FlightPlanReader FPreader = new FlightPlanReader();
         
                    FPreader.XML_Parser();

                    Run run = new Run(this);
              
                    // Run.Start loops on telemetry and does not return, so the break after it is
                    // not reached.
                    run.Start();
                    break;

                case 2:

                    container.VariableChange("ECEPL.vasstate", new VasStates(VasStateType.Ok, null));


                    FlightPlanReader FPreader2 = new FlightPlanReader();

                    FPreader2.XML_Parser();

                    Run run2 = new Run(this);

                    run2.Start();
                    break;

                case 3:

                    bool dataavailable = true;

                    System.IO.TextReader Readerfile = GlobalArea.getInstance().telemetryreader;
                    string line;

                    // Replays the file line by line with a fixed 10 ms pause between lines. The
                    // recorded tick counts are not used. Empty lines are not published.
                    while ((line = Readerfile.ReadLine()) != null)
                    {

                        if (line != "")
                            CheckLineandPublish(line);
                        else dataavailable = false;

                        Thread.Sleep(10);

                    }

                     // Stop aborts th, which at this point is the current thread, so the replay
                     // ends here.
                     Stop(container);
                    
                    
                    break;
            }
       
           

        }

        static void ReportMenuFault(object sender, ThreadExceptionEventArgs e)
        {
            log.Error(e.Exception.Message);
        }

        /// <summary>
        /// Parses one recorded line of the form "tick/name/v1 v2 v3[ v4]", as written by Data.Read
        /// in mode 2. For example, "12345/uavangles/0.1 0.02 1.5" publishes roll 0.1, pitch 0.02
        /// and yaw 1.5. Unknown names are ignored.
        /// </summary>
        public void CheckLineandPublish(string line)
        {
            string originalline;
            string[] temp, temp1;
            double lat, lon, alt;

            float roll, pitch, yaw;

            originalline = line;


            // A line with fewer than two '/' throws here. Values are parsed with the current
            // culture, matching the ToString calls used when recording.
            temp = originalline.Split('/');
            temp1 = temp[2].Split(' ');


            switch (temp[1])
            {


                // The fourth recorded position field is not read; 0 is published in its place.
                case ("uavposition"): lat = Convert.ToDouble(temp1[0]); lon = Convert.ToDouble(temp1[1]); alt = Convert.ToDouble(temp1[2]); container.VariableChange("ECEPL.uavposition", new Position(lat, lon, Convert.ToSingle(alt), 0)); break;
                case ("uavangles"): roll = (float)Convert.ToDouble(temp1[0]); pitch = (float)Convert.ToDouble(temp1[1]); yaw = (float)Convert.ToDouble(temp1[2]); container.VariableChange("ECEPL.uavangles", new Angles(roll, pitch, yaw)); break;

                default: break;
            }

        }




        // Called when a variable gets a new value
        public void VariableChanged(string id, object value)
        {
           
        }
        /* No other service or command uses events, so they are not used. */
        public void EventFired(string id, object value)
        {
        }
        /* No other service or command uses functions, so they are not used. */
        public object FunctionCall(string name, object[] parameters)
        {
           return null;
        }
        /* The description of the service containing the provided variables (allows other services to know what this
            service provide*/
        public ServiceDescription GetDescription()
        {
            // Declares the three variables this service publishes, so other services can discover
            // them.
            ServiceDescription desc = new ServiceDescription();
            desc.Name = "CompactVAS Service";
            desc.Description = "This service provides position information.";
            // Variables
            desc.Variables = new VariableDescription[3];
            desc.Variables[0] = new VariableDescription();
            desc.Variables[0].Name = "ECEPL.uavposition";
            desc.Variables[1] = new VariableDescription();
            desc.Variables[1].Name = "ECEPL.uavangles";
            desc.Variables[2] = new VariableDescription();
            desc.Variables[2].Name = "ECEPL.vasstate";
       
            return desc;
        }
    }

}
