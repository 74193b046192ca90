/*
 * Runs one node's services and joins what they publish and consume with the same primitives on
 * other nodes. Local calls for variables and events go to their managers, while functions and
 * files live in name-and-id tables that create entries on first use. Network messages enter
 * through MessageReceived: without a gateway they go straight to ProcessMessage, and with one they
 * go to the local gateway. ProcessMessage turns them into remote publishers, consumers,
 * notifications, invocations and file transfers. Outgoing messages leave through SendMessage.
 * Initialize sets up logging, the tmp folder and the link manager before it initializes the
 * services.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using log4net;
using log4net.Config;
using Marea.FileProtocol;
using Marea.Gateway;

namespace Marea
{
    /// <summary>
    /// The one container of this process: it loads and runs the services (ServicesManager), keeps
    /// their variables, events, functions and files, and joins them with the other nodes through
    /// the default lane (messages in MessageReceived/ProcessMessage, out in SendMessage).
    /// Initialize reads startup.xml and network.xml from the working folder.
    /// </summary>
    public class ServiceContainer : IServiceContainer
    {
        /// <summary>
        /// Static, so the static FromMenu can log through it as well.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger("Marea.ServiceContainer");

        /// <summary>
        /// Built on first use with nothing in the constructor that asks for the instance again,
        /// so the static constructors of the primitives can call GetInstance.
        /// </summary>
        private static readonly ServiceContainer instance = new ServiceContainer();

        /// <summary>
        /// Loads the services and tracks whether each one is started; the menu, ListServices and
        /// the description lookups read its list.
        /// </summary>
        private ServicesManager servicesManager = new ServicesManager();
        /// <summary>
        /// Both managers expose a names table and an ids table, so a change or a firing can be
        /// routed by name or by numeric id.
        /// </summary>
        private VariablesManager variables = new VariablesManager();
        private EventManager events = new EventManager();
        /// <summary>
        /// Functions and files are kept by name and by a numeric id handed out here; each table is
        /// guarded by locking the table itself.
        /// </summary>
        private DoubleKeyDictionary<Function> functions = new DoubleKeyDictionary<Function>();
        private DoubleKeyDictionary<File> files = new DoubleKeyDictionary<File>();
        /// <summary>
        /// Process-wide singletons, shared with code outside this class.
        /// </summary>
        private LaneManager lanes = LaneManager.GetInstance();
        private Scheduler scheduler = Scheduler.GetInstance();
        /// <summary>
        /// Set only in Initialize: a LinkManager when the gateway is enabled, a BasicLinkManager
        /// otherwise. It is null before that, and IsLocal treats null as local.
        /// </summary>
        private ILinkManager links;
        /// <summary>
        /// Non-null only in gateway mode; the menu, SendMessage and MessageReceived test it to
        /// choose the gateway path.
        /// </summary>
        private LocalGateway localGateway;
        /// <summary>
        /// Read once by Initialize, so EnableGateway has an effect only when it is called before
        /// Initialize.
        /// </summary>
        private bool gateway;
        /// <summary>
        /// Counters for new ids, each incremented only under its table's lock. They only grow, so
        /// an id dropped with its entry is never handed out again.
        /// </summary>
        private int nextFunctionId, nextFileId;
        /// <summary>
        /// Services added by RegisterService; a service appears at most once. Guarded by locking
        /// the list.
        /// </summary>
        private List<IService> registered = new List<IService>();

        /// <summary>
        /// Transfers started by a TransferDescription, by file id and transfer id: a DTU carries
        /// only those two.
        /// </summary>
        private Dictionary<int, string> transfers = new Dictionary<int, string>();

        /// <summary>
        /// Null until Initialize runs.
        /// </summary>
        private string tmpPath;

        /// <summary>
        /// Private, so GetInstance is the only way to reach the container.
        /// </summary>
        private ServiceContainer()
        {
        }

        public static ServiceContainer GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Folder for the files in transfer, "tmp" in the working folder.
        /// </summary>
        public string TmpPath
        {
            get { return tmpPath; }
        }

        #region Lifecycle

        public void Initialize()
        {
            // The log4net config in the working folder is used first; otherwise the one beside the
            // executable is tried.
            string config = System.IO.File.Exists("log4net.config") ? "log4net.config"
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config");
            // Set before the configuration is read, so the config can refer to the MareaFolder
            // property.
            GlobalContext.Properties["MareaFolder"] = Directory.GetCurrentDirectory();
            // With no config file in either place, log4net falls back to its basic console setup.
            if (System.IO.File.Exists(config)) XmlConfigurator.Configure(new FileInfo(config));
            else BasicConfigurator.Configure();

            tmpPath = Path.Combine(Directory.GetCurrentDirectory(), "tmp");
            // CreateDirectory does nothing when the folder already exists, so a restart reuses it.
            Directory.CreateDirectory(tmpPath);

            // The manager gets the container before any link exists; the services themselves are
            // initialized only at the end of this method.
            servicesManager.Initialize(this);

            // In gateway mode the same LinkManager is stored as links and given to the
            // LocalGateway, which starts at once. The Menu's cast of links to LinkManager relies
            // on this pairing.
            if (gateway)
            {
                LinkManager lm = new LinkManager(this, lanes);
                links = lm;
                localGateway = new LocalGateway(this, lanes, lm);
                localGateway.Start();
            }
            else
                links = new BasicLinkManager(this, lanes);
            log.Info("Control address " + Transport.Control + ", broadcast " + Transport.Broadcast);

            // Last step, so the services start with logging, the tmp folder and the links already
            // in place.
            servicesManager.InitializeServices();
        }

        public void EnableGateway()
        {
            gateway = true;
        }

        public void Shutdown()
        {
            // Services shut down while the default lane is still running; the lane is stopped
            // afterwards, and a missing lane is skipped.
            servicesManager.ShutdownServices();
            Lane lane = lanes.GetLane("default");
            if (lane != null) lane.Stop();
            log.Info("Container shut down");
        }

        /// <summary>
        /// One round of the console menu; false when the user quits (or the input ends).
        /// </summary>
        public bool Menu()
        {
            Console.WriteLine("------------------------------------------------------");
            Console.WriteLine(" 1 services   2 start service   3 stop service");
            Console.WriteLine(" 4 variables  5 events  6 functions  7 files");
            if (localGateway != null) Console.WriteLine(" 8 interfaces  9 known gateways  p print messages on/off");
            Console.WriteLine(" v version    q quit");
            string option = Console.ReadLine();
            // Null means the input stream ended, which ends the menu loop just as q does.
            if (option == null) return false;
            // Trimmed and lowercased, so " Q " also quits. Any other text matches no case and the
            // loop goes on.
            switch (option.Trim().ToLowerInvariant())
            {
                case "1":
                    foreach (ServiceStatus ss in servicesManager.GetServices())
                        Console.WriteLine("{0} [{1}]", ss.s.GetDescription().Name, ss.started ? "started" : "stopped");
                    break;
                case "2":
                    Console.WriteLine("Service name:");
                    // The service name is read from the next console line; an exception from the
                    // start becomes false through FromMenu.
                    Console.WriteLine(FromMenu(StartService, Console.ReadLine()) ? "Started" : "Could not start the service");
                    break;
                case "3":
                    Console.WriteLine("Service name:");
                    Console.WriteLine(FromMenu(StopService, Console.ReadLine()) ? "Stopped" : "Could not stop the service");
                    break;
                case "4":
                    variables.ShowVariablesInfo();
                    break;
                case "5":
                    events.ShowEventsInfo();
                    break;
                case "6":
                    // The table stays locked while it is listed, so functions added or dropped
                    // meanwhile wait until the listing ends.
                    lock (functions)
                    {
                        if (functions.names.Count == 0) Console.WriteLine("No functions known");
                        foreach (Function f in functions.names.Values)
                        {
                            Console.WriteLine("{0} [{1}]", f.name, f.id);
                            f.ShowFunctionInfo();
                        }
                    }
                    break;
                case "7":
                    lock (files)
                    {
                        if (files.names.Count == 0) Console.WriteLine("No files known");
                        foreach (File f in files.names.Values)
                        {
                            Console.WriteLine("{0} [{1}]", f.name, f.id);
                            f.ShowFileInfo();
                        }
                    }
                    break;
                case "8":
                    // localGateway is set only together with a LinkManager in Initialize, so this
                    // cast holds whenever the branch runs.
                    if (localGateway != null) ((LinkManager)links).PrintInterfaces();
                    break;
                case "9":
                    if (localGateway != null) localGateway.PrintKnownGateways();
                    break;
                case "p":
                    // Toggles the gateway's printing of messages.
                    if (localGateway != null) localGateway.PrintInfo = !localGateway.PrintInfo;
                    break;
                case "v":
                    Console.WriteLine("MAREA " + MareaInfo.GetInstance().Version());
                    break;
                case "q":
                    return false;
            }
            return true;
        }

        /// <summary>
        /// A start or stop chosen from the menu that throws is logged and counts as failed.
        /// </summary>
        private static bool FromMenu(Func<string, bool> action, string serviceName)
        {
            // The warning names the delegate's method; for example, a start of X that throws logs
            // "StartService X failed".
            try { return action(serviceName); }
            catch (Exception e)
            {
                log.Warn(action.Method.Name + " " + serviceName + " failed", e);
                return false;
            }
        }

        #endregion

        #region Services

        /// <summary>
        /// Publishes every variable, event and function the service's description declares, under
        /// the name it gives there.
        /// </summary>
        public void RegisterService(IService service)
        {
            // A service registered twice is listed once, but its primitives are published again on
            // each call.
            lock (registered)
                if (!registered.Contains(service)) registered.Add(service);
            ServiceDescription d = service.GetDescription();
            // Null lists in the description are skipped.
            if (d.Variables != null)
                foreach (VariableDescription v in d.Variables) PublishVariable(v.Name, service);
            if (d.Events != null)
                foreach (EventDescription e in d.Events) PublishEvent(e.Name, service);
            if (d.Functions != null)
                foreach (FunctionDescription f in d.Functions) PublishFunction(f.Name, service);
        }

        /// <summary>
        /// Removes the service from every variable and event, as publisher and consumer, and from
        /// the functions it declares. Other functions are left alone: one of them may be running
        /// this very call (NodeManager's StopService from another node), holding its publishers.
        /// </summary>
        public void UnregisterService(IService service)
        {
            // Removed from the registered list first, so GetLocalServicesDescriptions stops
            // listing it, then from the variables and events.
            lock (registered) registered.Remove(service);
            variables.RemoveService(service);
            events.RemoveService(service);
            ServiceDescription d = service.GetDescription();
            if (d.Functions != null)
                foreach (FunctionDescription f in d.Functions) UnpublishFunction(f.Name, service);
        }

        public string[] ListServices()
        {
            List<string> names = new List<string>();
            // Every service the manager knows, started or not.
            foreach (ServiceStatus ss in servicesManager.GetServices()) names.Add(ss.s.GetDescription().Name);
            return names.ToArray();
        }

        public bool StartService(string ServiceName)
        {
            return servicesManager.StartService(ServiceName);
        }

        public bool StopService(string ServiceName)
        {
            return servicesManager.StopService(ServiceName);
        }

        public bool IsStarted(string ServiceName)
        {
            return servicesManager.IsServiceStarted(ServiceName);
        }

        /// <summary>
        /// The registered (running) services of this node, NodeManager aside.
        /// </summary>
        public ServiceDescription[] GetLocalServicesDescriptions()
        {
            List<ServiceDescription> result = new List<ServiceDescription>();
            lock (registered)
                foreach (IService s in registered)
                    if (!(s is NodeManager)) result.Add(s.GetDescription());
            return result.ToArray();
        }

        public ServiceDescription GetLocalServicesDescriptions(string ServiceName)
        {
            // Registered services are searched first, then every service of the manager, so a
            // stopped service is found too. Returns null when no service has that name.
            lock (registered)
                foreach (IService s in registered)
                    if (s.GetDescription().Name == ServiceName) return s.GetDescription();
            foreach (ServiceStatus ss in servicesManager.GetServices())
                if (ss.s.GetDescription().Name == ServiceName) return ss.s.GetDescription();
            return null;
        }

        public Subscription[] GetSubscriptions(IService s)
        {
            List<Subscription> result = new List<Subscription>();
            // The node is named by its control address, or by the machine name while there is no
            // control address.
            string node = Transport.Control == null ? Environment.MachineName : Transport.Control.ToString();
            // Only the service's consumer roles are reported. Each subscription names the first
            // known publisher, or null when there is none.
            lock (variables)
                foreach (Variable v in variables.names.Values)
                    if (v.ContainsConsumer(s)) result.Add(new Subscription(s.GetDescription().Name, PublisherName(v.GetPublishers()), Primitive.Variable, v.name, node));
            lock (events)
                foreach (Event e in events.names.Values)
                    if (e.ContainsConsumer(s)) result.Add(new Subscription(s.GetDescription().Name, PublisherName(e.GetPublishers()), Primitive.Event, e.name, node));
            return result.ToArray();
        }

        private static string PublisherName(IService[] publishers)
        {
            // Example: publishers [A, B] give A's name; an empty array gives null.
            return publishers.Length == 0 ? null : publishers[0].GetDescription().Name;
        }

        public Subscription[] GetLocalSubscriptions()
        {
            List<Subscription> result = new List<Subscription>();
            // registered stays locked while GetSubscriptions locks variables and events, so those
            // locks are taken in that order.
            lock (registered)
                foreach (IService s in registered) result.AddRange(GetSubscriptions(s));
            return result.ToArray();
        }

        #endregion

        #region Variables and events

        public void PublishVariable(string name, IService s)
        {
            // The variable manager owns creating and removing variable entries; these methods only
            // forward to it.
            variables.AddNewPublisherForVariable(name, s);
        }

        public void UnpublishVariable(string name, IService s)
        {
            variables.RemovePublisherForVariable(name, s);
        }

        public void SubscribeVariable(string name, IService service)
        {
            variables.AddNewConsumerForVariable(name, service);
        }

        public void UnsubscribeVariable(string name, IService service)
        {
            variables.RemoveConsumerForVariable(name, service);
        }

        public void VariableChange(string name, object value)
        {
            Variable v;
            // An unknown name is only logged: no exception reaches the caller and no entry is
            // created.
            if (variables.names.TryGetValue(name, out v)) v.Notify(value);
            else log.Warn("Change of unknown variable " + name);
        }

        public void VariableChange(int id, object value)
        {
            Variable v;
            // Same lookup by numeric id, for callers that hold the id instead of the name.
            if (variables.ids.TryGetValue(id, out v)) v.Notify(value);
            else log.Warn("Change of unknown variable " + id);
        }

        public IService[] GetVariablePublishers(string variable)
        {
            Variable v;
            // An unknown variable yields an empty array, not null.
            return variables.names.TryGetValue(variable, out v) ? v.GetPublishers() : new IService[0];
        }

        public IService[] GetVariableConsumers(string variable)
        {
            Variable v;
            return variables.names.TryGetValue(variable, out v) ? v.GetConsumers() : new IService[0];
        }

        public void PublishEvent(string name, IService s)
        {
            events.AddNewPublisherForEvent(name, s);
        }

        public void UnpublishEvent(string name, IService s)
        {
            events.RemovePublisherForEvent(name, s);
        }

        public void SubscribeEvent(string name, IService service)
        {
            events.AddNewConsumerForEvent(name, service);
        }

        public void UnsubscribeEvent(string name, IService service)
        {
            events.RemoveConsumerForEvent(name, service);
        }

        public void EventFired(string name, object value)
        {
            Event e;
            if (events.names.TryGetValue(name, out e)) e.Notify(value);
            else log.Warn("Unknown event fired " + name);
        }

        public void EventFired(int id, object value)
        {
            Event e;
            if (events.ids.TryGetValue(id, out e)) e.Notify(value);
            else log.Warn("Unknown event fired " + id);
        }

        public IService[] GetEventPublishers(string name)
        {
            Event e;
            return events.names.TryGetValue(name, out e) ? e.GetPublishers() : new IService[0];
        }

        public IService[] GetEventConsumers(string name)
        {
            Event e;
            return events.names.TryGetValue(name, out e) ? e.GetConsumers() : new IService[0];
        }

        #endregion

        #region Functions

        private Function GetFunction(string name)
        {
            // Find or create under one lock, so two threads asking for the same new name share one
            // Function. A name never seen before gets the next id: the first new name gets 0, the
            // next one 1.
            lock (functions)
            {
                Function f;
                if (!functions.names.TryGetValue(name, out f))
                {
                    f = new Function();
                    f.id = nextFunctionId++;
                    f.name = name;
                    functions.Add(name, f.id, f);
                }
                return f;
            }
        }

        /// <summary>
        /// A function left with no publisher and no call in progress is dropped.
        /// </summary>
        private void DropIfEmpty(Function f)
        {
            // Checks that the name is still present, since another thread may already have dropped
            // it; removal is by name.
            lock (functions)
                if (f.IsEmpty() && functions.names.ContainsKey(f.name)) functions.Remove(f.name);
        }

        public void PublishFunction(string name, IService s)
        {
            GetFunction(name).AddPublisher(s);
        }

        public void UnpublishFunction(string name, IService s)
        {
            Function f;
            // An unknown name returns without creating an entry; the removal itself runs outside
            // the lock.
            lock (functions)
                if (!functions.names.TryGetValue(name, out f)) return;
            f.RemovePublisher(s);
            DropIfEmpty(f);
        }

        /// <summary>
        /// Runs the call on the scheduler; the result is not awaited.
        /// </summary>
        public void CallFunction(string name, IService service, params object[] parameters)
        {
            // Getting the function creates it even if no publisher has appeared yet, so the call
            // has an entry to run against.
            Function f = GetFunction(name);
            // The task's argument is ignored; the caller returns at once and any result is
            // discarded.
            scheduler.AddTask(delegate(object o)
            {
                f.Invoke(parameters, service);
                // Dropping after the call removes an entry created only for this call once it has
                // no publisher and no call left.
                DropIfEmpty(f);
            });
        }

        /// <summary>
        /// Returns what the publisher returns; an exception it throws, or a TimeoutException when
        /// no publisher is found, is returned as the value.
        /// </summary>
        public object CallFunctionT(string name, IService service, params object[] parameters)
        {
            Function f = GetFunction(name);
            // Runs on the caller's thread and blocks it until Invoke returns.
            object result = f.Invoke(parameters, service);
            DropIfEmpty(f);
            return result;
        }

        public string[] GetCallersOfFunctions(string name)
        {
            Function f;
            lock (functions)
                return functions.names.TryGetValue(name, out f) ? f.GetCurrentCalls() : new string[0];
        }

        #endregion

        #region Files

        private File GetFileByName(string name)
        {
            // Same find-or-create as GetFunction, so every file call below creates an entry for a
            // name not yet known.
            lock (files)
            {
                File f;
                if (!files.names.TryGetValue(name, out f))
                {
                    f = new File(name);
                    f.id = nextFileId++;
                    files.Add(name, f.id, f);
                }
                return f;
            }
        }

        public FileId PublishFile(string name, string filename, IService s)
        {
            return GetFileByName(name).AddLocalPublisher(s, filename);
        }

        public FileId PublishFile(string name, Stream data, IService s)
        {
            // The stream overload passes false as the extra argument to AddLocalPublisher.
            return GetFileByName(name).AddLocalPublisher(s, data, false);
        }

        public void UnpublishFile(FileId f)
        {
            // The entry is found by the name carried inside the FileId.
            GetFileByName(f.Name).RemoveLocalPublisher(f);
        }

        /// <summary>
        /// Ends a publication or a subscription, whichever the id stands for.
        /// </summary>
        public void CancelFile(FileId f)
        {
            // The id's runtime type decides: FileIdPublisher_ means a publication, and any other
            // FileId means a subscription.
            if (f is FileIdPublisher_) GetFileByName(f.Name).RemoveLocalPublisher(f);
            else GetFileByName(f.Name).RemoveLocalConsumer(f);
        }

        public void UpdateFile(FileId f, Stream data)
        {
            GetFileByName(f.Name).UpdateFile(f, data);
        }

        public void UpdateFile(FileId f, string filename)
        {
            GetFileByName(f.Name).UpdateFile(f, filename);
        }

        public FileId GetFile(string name, string filename)
        {
            // A local consumer joins the same entry that local and remote publishers join.
            return GetFileByName(name).AddLocalConsumer(filename);
        }

        public FileId GetFile(string name, Stream data)
        {
            return GetFileByName(name).AddLocalConsumer(data, false);
        }

        #endregion

        #region Messages

        public void SendMessage(TransportAddress t, object m)
        {
            try
            {
                // A null address is ignored. Any exception, including an invalid cast of m to
                // Message, is logged as a warning and not rethrown.
                if (t == null) return;
                // In gateway mode every message goes through the gateway. Otherwise a message is
                // sent only when a default lane exists and is dropped without a log when none
                // does.
                if (localGateway != null) localGateway.SendMessage(t, (Message)m);
                else if (lanes.GetLane("default") != null) lanes.Send(t, (Message)m);
            }
            catch (Exception e)
            {
                log.Warn("Could not send " + m.GetType().Name + " to " + t, e);
            }
        }

        public void MessageReceived(Message m, TransportAddress ta)
        {
            // Null messages are dropped.
            if (m == null) return;
            if (localGateway == null)
            {
                ProcessMessage(m, ta);
                return;
            }
            // The gateway relays what it receives; a relay that cannot be sent (the lanes stop on quitting) is logged.
            try { localGateway.MessageReceived(m, ta); }
            catch (Exception e) { log.Warn("Could not relay " + m.GetType().Name + " from " + ta, e); }
        }

        private bool IsLocal(TransportAddress control)
        {
            // Before Initialize there are no links, and every address counts as local.
            return links == null || links.IsLocalNetwork(control);
        }

        /// <summary>
        /// Own broadcasts come back over IP; a serial link carries only the peer's messages,
        /// whose port may have the same name as this end's.
        /// </summary>
        private static bool IsOwn(TransportAddress control, TransportAddress ta)
        {
            return control.Equals(Transport.Control) && !(ta is SerialTransportAddress);
        }

        private RemotePublisher NewPublisher(TransportAddress control)
        {
            // Publishers reached outside the local network become GatewayPublisher; both kinds are
            // stored as RemotePublisher.
            return IsLocal(control) ? new RemotePublisher(control) : new GatewayPublisher(control);
        }

        /// <summary>
        /// Hands a message of another node to the primitive it names.
        /// </summary>
        public void ProcessMessage(Message m, TransportAddress ta)
        {
            try
            {
                if (m is Publish)
                {
                    Publish p = (Publish)m;
                    // Announcements with no control address, or coming back from this node, are
                    // ignored. Any other adds a remote publisher of the named primitive and
                    // creates the entry when needed.
                    if (p.control == null || IsOwn(p.control, ta)) return;
                    switch (p.primitive)
                    {
                        case Primitive.Variable: variables.AddNewPublisherForVariable(p.name, NewPublisher(p.control)); break;
                        case Primitive.Event: events.AddNewPublisherForEvent(p.name, NewPublisher(p.control)); break;
                        case Primitive.Invocation: GetFunction(p.name).AddPublisher(NewPublisher(p.control)); break;
                        case Primitive.File:
                            // Files take a file producer instead of a publisher, chosen by the
                            // same local-network test.
                            GetFileByName(p.name).AddRemotePublisher(IsLocal(p.control) ? new RemoteFileProducer(p.control) : new GatewayFileProducer(p.control));
                            break;
                    }
                }
                else if (m is Unpublish)
                {
                    Unpublish u = (Unpublish)m;
                    if (u.control == null || IsOwn(u.control, ta)) return;
                    switch (u.primitive)
                    {
                        case Primitive.Variable:
                            // Unpublish acts only on names already known, except for files, whose
                            // lookup creates the entry.
                            if (variables.names.ContainsKey(u.name)) variables.RemovePublisherForVariable(u.name, NewPublisher(u.control));
                            break;
                        case Primitive.Event:
                            if (events.names.ContainsKey(u.name)) events.RemovePublisherForEvent(u.name, NewPublisher(u.control));
                            break;
                        case Primitive.Invocation:
                            Function f;
                            // Looked up under the lock without creating; the removal and the drop
                            // run outside it.
                            lock (functions) functions.names.TryGetValue(u.name, out f);
                            if (f != null)
                            {
                                f.RemovePublisher(NewPublisher(u.control));
                                DropIfEmpty(f);
                            }
                            break;
                        case Primitive.File:
                            GetFileByName(u.name).RemoveRemotePublisher(IsLocal(u.control) ? new RemoteFileProducer(u.control) : new GatewayFileProducer(u.control));
                            break;
                    }
                }
                else if (m is Subscribe)
                {
                    Subscribe s = (Subscribe)m;
                    if (s.control == null || IsOwn(s.control, ta)) return;
                    // Notifications go to the first data address; when no data address is given,
                    // the control address is used. Example: data null and control C give a
                    // consumer built from (C, C).
                    TransportAddress data = s.data != null && s.data.Length > 0 ? s.data[0] : s.control;
                    RemoteConsumer rc = IsLocal(s.control) ? new RemoteConsumer(data, s.control) : new GatewayConsumer(data, s.control);
                    // Invocation has no case here, so such a subscription adds nothing.
                    switch (s.primitive)
                    {
                        case Primitive.Variable: variables.AddNewConsumerForVariable(s.name, rc); break;
                        case Primitive.Event: events.AddNewConsumerForEvent(s.name, rc); break;
                        case Primitive.File:
                            GetFileByName(s.name).AddRemoteConsumer(IsLocal(s.control) ? new RemoteFileConsumer(s.control) : new GatewayFileConsumer(s.control));
                            break;
                    }
                }
                else if (m is SubscribeACK)
                {
                    SubscribeACK a = (SubscribeACK)m;
                    // The acknowledgement passes the publisher's data to the variable or event
                    // manager; other primitives are ignored.
                    if (a.primitive == Primitive.Variable) variables.SubscribeACKPublisherForVariable(a.name, a.data);
                    else if (a.primitive == Primitive.Event) events.SubscribeACKPublisherForEvent(a.name, a.data);
                }
                else if (m is Unsubscribe)
                {
                    Unsubscribe u = (Unsubscribe)m;
                    // The consumer to remove is rebuilt from the message's data and control
                    // addresses, as in Subscribe.
                    RemoteConsumer rc = IsLocal(u.control) ? new RemoteConsumer(u.data, u.control) : new GatewayConsumer(u.data, u.control);
                    switch (u.primitive)
                    {
                        case Primitive.Variable:
                            if (variables.names.ContainsKey(u.name)) variables.RemoveConsumerForVariable(u.name, rc);
                            break;
                        case Primitive.Event:
                            if (events.names.ContainsKey(u.name)) events.RemoveConsumerForEvent(u.name, rc);
                            break;
                        case Primitive.File:
                            GetFileByName(u.name).RemoveRemoteConsumer(IsLocal(u.control) ? new RemoteFileConsumer(u.control) : new GatewayFileConsumer(u.control));
                            break;
                    }
                }
                else if (m is SlowData)
                {
                    SlowData sd = (SlowData)m;
                    // Data for a name not known here is ignored.
                    if (sd.primitive == Primitive.Variable)
                    {
                        Variable v;
                        if (variables.names.TryGetValue(sd.name, out v)) v.Notify(sd.data);
                    }
                    else if (sd.primitive == Primitive.Event)
                    {
                        Event e;
                        if (events.names.TryGetValue(sd.name, out e)) e.Notify(sd.data);
                    }
                }
                else if (m is CallFunction)
                {
                    CallFunction cf = (CallFunction)m;
                    // GetFunction creates the entry if this node has not seen the function before.
                    Function f = GetFunction(cf.function);
                    // Run apart from the receiving thread, which may be needed for a reply the
                    // called function waits for.
                    scheduler.AddTask(delegate(object o) { f.RemoteInvoke(cf.num_invocation, cf.parameters, cf.reply); });
                }
                else if (m is ReturnFunction)
                {
                    ReturnFunction rf = (ReturnFunction)m;
                    Function f;
                    // A return for an unknown function is ignored; otherwise it is matched to its
                    // call by invocation number.
                    lock (functions) functions.names.TryGetValue(rf.function, out f);
                    if (f != null) f.Return(rf.num_invocation, rf.value);
                }
                else if (m is Discover)
                {
                    Discover d = (Discover)m;
                    Discovered(d.name, d.primitive);
                }
                else if (m is DialogueError)
                {
                    DialogueError de = (DialogueError)m;
                    log.Info("Dialogue error for " + de.primitive + " " + de.name + " from " + de.publisherControlAddress);
                }
                else if (m is FileMessage)
                    ProcessFileMessage((FileMessage)m, ta);
            }
            catch (Exception e)
            {
                // An exception while handling one message is logged and not rethrown.
                log.Warn("Error processing " + m.GetType().Name + " from " + ta, e);
            }
        }

        /// <summary>
        /// A Discover asks the publishers of a name ("*": of every name) of the primitive to
        /// announce themselves again.
        /// </summary>
        private void Discovered(string name, Primitive primitive)
        {
            switch (primitive)
            {
                case Primitive.Variable:
                    // For variables and events, a name not known here is ignored unless it is "*".
                    if (name == "*" || variables.names.ContainsKey(name)) variables.DiscoverPublisherForVariable(name);
                    break;
                case Primitive.Event:
                    if (name == "*" || events.names.ContainsKey(name)) events.DiscoverPublisherForEvent(name);
                    break;
                case Primitive.Invocation:
                    List<Function> fs;
                    // The table is copied under the lock, so DiscoverPublisher runs without
                    // holding the table's lock.
                    lock (functions) fs = new List<Function>(functions.names.Values);
                    foreach (Function f in fs)
                        if (name == "*" || f.name == name) f.DiscoverPublisher();
                    break;
                case Primitive.File:
                    List<File> list;
                    lock (files) list = new List<File>(files.names.Values);
                    foreach (File f in list)
                        if (name == "*" || f.name == name) f.DiscoverPublisher();
                    break;
            }
        }

        private void ProcessFileMessage(FileMessage m, TransportAddress ta)
        {
            // Example: FileId 3 and TransferId 5 give (3 << 8) | 5 = 773. Keys stay distinct only
            // while TransferId is below 256.
            int key = (m.FileId << 8) | m.TransferId;
            string name = null;
            // These message kinds carry the transfer's name; others, such as DTU, carry only the
            // two ids.
            if (m is TransferDescription) name = ((TransferDescription)m).TransferName;
            else if (m is Nack) name = ((Nack)m).TransferName;
            else if (m is StatusRequest) name = ((StatusRequest)m).TransferName;
            else if (m is Done) name = ((Done)m).TransferName;
            else if (m is Quit) name = ((Quit)m).TransferName;
            else if (m is GetUpdate) name = ((GetUpdate)m).TransferName;
            lock (transfers)
            {
                // A TransferDescription records or replaces the name for its key. A message
                // without a name takes it from the table, and one whose key was never described is
                // dropped.
                if (m is TransferDescription) transfers[key] = name;
                else if (name == null && !transfers.TryGetValue(key, out name)) return;
            }
            File file;
            // The file must already be known; no entry is created here.
            lock (files)
                if (!files.names.TryGetValue(name, out file)) return;

            // Each message kind goes to its handler on the file; any other FileMessage kind is
            // ignored.
            if (m is TransferDescription) file.SubscribeNotification((TransferDescription)m);
            else if (m is DTU) file.ReceiveData((DTU)m);
            else if (m is Nack) file.NackProcess((Nack)m, ta);
            else if (m is StatusRequest) file.StatusRequest((StatusRequest)m);
            else if (m is Done) file.DoneReceived((Done)m);
            else if (m is Quit) file.QuitReceived((Quit)m);
            else if (m is GetUpdate) file.ConfirmGetUpdate((GetUpdate)m);
        }

        #endregion
    }
}
