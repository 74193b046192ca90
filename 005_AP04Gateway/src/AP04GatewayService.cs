/*
 * Runs the gateway as a service inside a Marea container. Start registers the service, makes sure
 * the shared GlobalArea singleton exists, then runs Run.run on a background thread and returns at
 * once. Stop and the three container callbacks all throw NotSupportedException, so the container
 * cannot reach this service through them.
 */
using System.Threading;
using Marea;

namespace AP04_Gateway
{
    class AP04GatewayService : IService
    {

        IServiceContainer container;


        public bool Start(IServiceContainer container)
        {
            this.container = container;
            this.container.RegisterService(this);
            // Calling getInstance here creates the singleton on the starting thread, before the
            // worker thread can touch it.
            GlobalArea instance = GlobalArea.getInstance();
            Run run = new Run();
            System.Threading.Thread threadRun = new System.Threading.Thread(new System.Threading.ThreadStart(run.run));
            // Stop is not supported: the gateway runs until the container quits.
            threadRun.IsBackground = true;
            threadRun.Start();
            return true;
        }

        public bool Stop(IServiceContainer container)
        {
            throw new System.NotSupportedException();
        }

        public ServiceDescription GetDescription()
        {
            ServiceDescription service = new ServiceDescription();
            service.Name = "AP04GatewayService";
            service.Description = "AP04 Gateway Service";
            return service;
        }



        public object FunctionCall(string id, object[] parameters)
        {
            throw new System.NotSupportedException();
        }

        public void EventFired(string id, object value)
        {
            throw new System.NotSupportedException();
        }

        public void VariableChanged(string id, object value)
        {
            throw new System.NotSupportedException();
        }
    }
}
