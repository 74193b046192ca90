/*
 * Keeps the node's service instances. Initialization loads every DLL in the application folder,
 * then creates the services named in startup.xml by searching the loaded assemblies for each type
 * by name. Each service is kept in localServices by instance name and in services in load order.
 * Those to be started are queued in startServices, which InitializeServices later starts. Lookups
 * by name for start, stop and status match the service's own description name, not its instance
 * name.
 */
using System;
using System.IO;
using Marea.Properties;
using System.Net.Sockets;
using log4net;
using System.Collections.Generic;
using System.Xml;
using System.Reflection;
using System.Windows.Forms;

namespace Marea
{
    public class ServicesManager : IServiceManager
    {
        protected IServiceContainer container;
        /// <summary>
        /// Keyed by instance name, so adding a service with an instance name already present makes
        /// Add throw.
        /// </summary>
        public Dictionary<string, ServiceStatus> localServices = new Dictionary<string, ServiceStatus>();
        public List<ServiceStatus> services = new List<ServiceStatus>();
        public List<ServiceStatus> startServices = new List<ServiceStatus>();

        private static readonly ILog log = LogManager.GetLogger("Marea.Service");

        public void Initialize(IServiceContainer container)
        {
            this.container = container;

            // DLLs are loaded first because FindInAssemblies only searches assemblies already
            // loaded into the current AppDomain.
            LoadDlls();
            LoadConfiguration();
        }

        /// <summary>
        /// i is a position in services, and a value out of range throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public bool StartService(int i)
        {
            bool result = services[i].s.Start(container);
            services[i].started = result;
            return result;
        }

        /// <summary>
        /// Starts the first entry in services whose description name matches, and returns false if
        /// none does. With several instances of one service, only the first is reached by name.
        /// </summary>
        public bool StartService(String ServiceName)
        {
            for (int i = 0; i < services.Count; i++)
            {
                if (services[i].s.GetDescription().Name == ServiceName)
                {
                    bool result = services[i].s.Start(container);
                    services[i].started = result;
                    return result;
                }
            }
            return false;
        }

        public bool IsServiceStarted(String ServiceName)
        {
            for (int i = 0; i < services.Count; i++)
            {
                if (services[i].s.GetDescription().Name == ServiceName)
                {
                    return services[i].started;
                }
            }
            return false;
        }

        public bool StopService(int i)
        {
            bool result = services[i].s.Stop(container);
            // A successful stop marks the service as not started, while a failed stop leaves it
            // marked as started.
            services[i].started = !result;
            return result;
        }

        public bool StopService(String ServiceName)
        {
            for (int i = 0; i < services.Count; i++)
            {
                if (services[i].s.GetDescription().Name == ServiceName)
                {
                    bool result = services[i].s.Stop(container);
                    services[i].started = !result;
                    return result;
                }
            }
            return false;
        }

        public ServiceStatus[] GetServices()
        {
            return services.ToArray();
        }

        /// <summary>
        /// Only NodeManager is queued for start here; all other services get their start flag from
        /// startup.xml.
        /// </summary>
        private bool LoadService(String ServiceName, String InstanceName)
        {
            object obj = FindInAssemblies(ServiceName);
            IService service = (IService)obj;

            if (service != null)
            {
                ServiceStatus ss = new ServiceStatus(service, InstanceName);
                localServices.Add(InstanceName, ss);
                services.Add(ss);

                if (ServiceName == "NodeManager")
                {
                    startServices.Add(ss);
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        public void ShutdownServices()
        {
            foreach (ServiceStatus ss in services)
            {
                if (ss.started)
                {
                    // A service that cannot stop (its Stop throws) must not keep the others running.
                    try { ss.s.Stop(container); }
                    catch (Exception e) { log.Warn("Error stopping " + ss.s.GetDescription().Name, e); }
                    // The flag is cleared whether or not Stop threw, so shutdown does not try that
                    // service again.
                    ss.started = false;
                }
            }
        }

        private void LoadDlls()
        {
            // Load all the dlls in the application folder
            string strDllDirectory = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            DirectoryInfo D = new DirectoryInfo(strDllDirectory);
            FileInfo[] Files = D.GetFiles("*.dll");
            foreach (FileInfo file in Files)
            {
                string name = file.Name;

                // Drops the four-character ".dll" extension to get the assembly name. Assemblies
                // that fail to load are skipped without logging.
                name = name.Remove(name.Length - 4);
                try
                {
                    AppDomain.CurrentDomain.Load(name);
                }
                catch (Exception ex) { }
            }
        }

        private void LoadConfiguration()
        {
            // The path is relative, so startup.xml is resolved against the current working
            // directory.
            XmlTextReader xmlReader = new XmlTextReader("startup.xml");
            xmlReader.XmlResolver = null;

            try
            {
                string instanceName;
                instanceName = "NodeManager";
                // NodeManager is created before the file is read, so it exists even when
                // startup.xml is missing or unreadable.
                LoadService("NodeManager", instanceName);

                while (xmlReader.Read())
                {
                    if (xmlReader.IsStartElement())
                    {
                        switch (xmlReader.LocalName)
                        {
                            case "service":
                                String serviceName = null;
                                String serviceStart = null;
                                String serviceInstance = null;
                                try
                                {
                                    serviceName = xmlReader["name"];
                                    serviceStart = xmlReader["start"];
                                    serviceInstance = xmlReader["instance"];

                                    
                                    object obj = FindInAssemblies(serviceName);
                                    IService service = (IService)obj;

                                    if (service != null)
                                    {
                                        // A missing or empty instance attribute falls back to the
                                        // service name.
                                        if (serviceInstance == null || serviceInstance.Equals(""))
                                        {
                                            serviceInstance = serviceName;
                                        }

                                        ServiceStatus ss = new ServiceStatus(service, serviceInstance);
                                        // A duplicate instance name throws here, before
                                        // services.Add, so the entry is logged and left out of
                                        // both collections.
                                        localServices.Add(serviceInstance, ss);
                                        services.Add(ss);

                                        // Only the value true, in any letter case, queues the
                                        // service for start.
                                        if (serviceStart != null && serviceStart.ToLowerInvariant() == "true")
                                        {
                                            startServices.Add(ss);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    log.Error("Error starting service [" + serviceName + "]" + ex);
                                }
                                break;
                            case "gateway":
                                if (xmlReader["set"].ToLowerInvariant() == "yes")
                                {
                                    container.EnableGateway();
                                }
                                break;
                        }

                    }
                }
            }
            catch (FileNotFoundException ex)
            {
                log.Fatal("startup.xml not found!");
            }
            catch (Exception ex)
            {
                log.Fatal("Error reading startup.xml " + ex);
            }
        }

        /// <summary>
        /// Starts the queued services by description name, in queue order.
        /// </summary>
        public void InitializeServices()
        {
            foreach (ServiceStatus ss in startServices)
            {
                StartService(ss.s.GetDescription().Name);
            }

        }

        private object FindInAssemblies(string strName)
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();

            foreach (Assembly a in assemblies)
            {
                try
                {
                    string[] asm = a.FullName.Split(',');
                    // For an assembly whose full name begins with Marea and a strName of
                    // NodeManager, this builds "Marea.NodeManager, " followed by the full assembly
                    // name. The type must therefore sit in a namespace equal to the assembly's
                    // simple name.
                    string strFullName = asm[0] + "." + strName + ", " + a.FullName;
                    Type t = Type.GetType(strFullName);
                    // The first assembly that contains the type wins, and the type needs a public
                    // parameterless constructor.
                    if (t != null) return Activator.CreateInstance(t);
                }
                catch (Exception ex)
                {
                    log.Error("An error ocurred while loading " + strName + ". Original message: " + ex.Message + " | in: " + ex.TargetSite);
                }
            }
            log.Error("Cannot found service: " + strName);
            return null;
        }
    }
}
