/*
 * Acts as a minimal IService. It advertises three ECEPL variables, subscribes to the RTDP hot spot
 * alarm and new fusion image events, and only logs a debug line when either event arrives. Start
 * registers the service, keeps the container and hands the subscriptions to a separate thread
 * through Run, and Stop unregisters it. Function calls always return null and variable changes are
 * ignored.
 */
using Marea;
using System.Timers;
using log4net;
using System.Threading;

namespace FlightPlanMonitor
{
    public class DummyService : IService    
    {
        private static readonly ILog log = LogManager.GetLogger("Camera Controller");

        private IServiceContainer container;
        private bool end;

        #region IService Members

        /// <summary>
        /// Receives the two events subscribed in Run; any other id is ignored.
        /// </summary>
        public void EventFired(string id, object value)
        {
            if (id == "RTDP.HotSpotAlarm")
                log.Debug("Nuevo HotSpot Detectado");

            if (id == "RTDP.NewFusionImage")
            {
                log.Debug("Nueva Fusion realizada");
            }
        }

        public object FunctionCall(string id, object[] parameters)
        {
            return null;
        }

        /// <summary>
        /// Builds a fresh description on each call, listing three variable names with only their
        /// Name set.
        /// </summary>
        public ServiceDescription GetDescription()
        {
            
                ServiceDescription sd = new ServiceDescription();
                sd.Name = "DummyService";
                sd.Variables = new VariableDescription[3];                
                sd.Variables[0] = new VariableDescription();
                sd.Variables[0].Name = "ECEPL.uavposition";
                sd.Variables[1] = new VariableDescription();
                sd.Variables[1].Name = "ECEPL.uavangles";
                sd.Variables[2] = new VariableDescription();
                sd.Variables[2].Name = "ECEPL.uavspeed";

                return sd;
        }

        public bool Start(IServiceContainer container)
        {
               log.Info("CameraController service started");
                
                end = false;
                container.RegisterService(this);
                // The container is stored before the thread starts because Run reads this field;
                // swapping the two lines could let Run see null.
                this.container = container;

                Thread thread = new Thread (Run);
                thread.Start ();

                return true;
        }

        /// <summary>
        /// Only makes the two subscriptions and returns, so the thread started in Start ends right
        /// after.
        /// </summary>
        public void Run() {
            container.SubscribeEvent("RTDP.HotSpotAlarm", this);
            container.SubscribeEvent("RTDP.NewFusionImage", this);
        }

        public bool Stop(IServiceContainer container)
        {
               end = true;
               
               container.UnregisterService(this);
               
               log.Info("CameraController service stopped");
               
               return true; 
        }

        public void VariableChanged(string id, object value)
        {
        }

        #endregion
    }

   
}
