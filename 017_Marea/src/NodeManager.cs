/*
 * Node management service. When started, it registers itself with the service container and, on a
 * separate thread, broadcasts Discover requests for the invocation, event and variable primitives.
 * Remote callers reach it through FunctionCall, which maps function names onto container
 * operations for listing, starting, stopping and describing services and for listing
 * subscriptions. The container passed to Start is stored and used by both the discovery thread and
 * FunctionCall, so Start must run before either. GetDescription publishes the callable functions
 * with their parameter and return types.
 */
using System;
using System.Threading;
using log4net;
using System.Windows.Forms;

namespace Marea
{
	public class NodeManager : IService
	{
        private static readonly ILog log = LogManager.GetLogger("Marea.Service.NodeManager");
        private IServiceContainer container;

		public bool Start(IServiceContainer container) {
            log.Info("NodeManager service started");
            container.RegisterService(this);
            // This is assigned before the thread starts because SendDiscovers reads the field, not
            // the parameter.
            this.container = container;
            // The broadcasts run off the caller's thread, so Start returns true without waiting
            // for them to be sent.
            Thread thread = new Thread(new ThreadStart(SendDiscovers));
            thread.Start();
			return true;
		}

        public void SendDiscovers()
        {
            // The same "*" name is broadcast once for each of the three primitive kinds.
            container.SendMessage(Transport.Broadcast, new Discover("*", Primitive.Invocation));

            container.SendMessage(Transport.Broadcast, new Discover("*", Primitive.Event));

            container.SendMessage(Transport.Broadcast, new Discover("*", Primitive.Variable));
        }

		public bool Stop(IServiceContainer container) {
            container.UnregisterService(this);
            log.Info("NodeManager service stopped");
			return true;
		}

		public void VariableChanged(String name, Object value) 
		{
		}

		public void EventFired(String name, Object value) 
		{
		}

		/// <summary>
		/// Dispatches on name. Every case that reads parameters[0] casts it to string, so calling
		/// one of them with no arguments throws IndexOutOfRangeException, and a non-string argument
		/// throws InvalidCastException. Names with no case return null.
		/// </summary>
		public Object FunctionCall(String name, Object[] parameters) 
        {
            switch(name)
            {
                case "ListServices":
                    return container.ListServices();
                case "StartService":
                    // NodeManager and the two console services are refused. For example,
                    // StartService("NodeManager") shows a message box and returns false without
                    // touching the container.
                    if (((string)parameters[0] != "NodeManager") && ((string)parameters[0] != "MareaConsoleService") && ((string)parameters[0] != "ClassicConsoleService"))
                    {
                        return container.StartService((string)parameters[0]);}
                    else
                    {
                        MessageBox.Show("Could not start " + (string)parameters[0]);
                        return false;
                    }
                    
                case "StopService":
                    // The same three names cannot be stopped through this call either; each gets a
                    // message box and false.
                    if ((string)parameters[0] == "NodeManager" || (string)parameters[0] == "MareaConsoleService" || (string)parameters[0] == "ClassicConsoleService")
                    {
                        MessageBox.Show("Could not stop " + (string)parameters[0]);
                        return false;
                    }
                    else
                    {
                        return container.StopService((string)parameters[0]);
                    }
                case "IsStarted":
                    return container.IsStarted((string)parameters[0]);
                case "GetSubscriptionList":
                    return container.GetLocalSubscriptions();
                case "GetServiceDescription":
                    // With no arguments, the descriptions of all local services are returned;
                    // otherwise only the description for the service named by the first argument.
                    if (parameters.Length == 0)
                    {
                        return container.GetLocalServicesDescriptions();
                    }
                    else
                    {
                        return container.GetLocalServicesDescriptions((string)parameters[0]);
                    }
                default:
                    return null;
            }

        }

        /// <summary>
        /// The description lists eight functions. UploadService and DeleteService have no case in
        /// FunctionCall, so calls to them get null from the default branch.
        /// </summary>
        public ServiceDescription GetDescription()
        {
            ServiceDescription my_description = new ServiceDescription();
            my_description.Name = "NodeManager";
            my_description.Description = "";

            ParameterDescription s1 = new ParameterDescription();
            // A single ParameterDescription instance is shared by every function that takes a
            // service name.
            s1.Name = "ServiceName"; s1.Type = "String"; s1.Description = "The Service name";

            my_description.Functions = new FunctionDescription[8];
            //Functions
            my_description.Functions[0] = new FunctionDescription();
            my_description.Functions[0].Name = "StartService";
            my_description.Functions[0].Description = "Starts a specified service in this node";
            my_description.Functions[0].ReturnType = "Boolean";
            my_description.Functions[0].parameters = new ParameterDescription[] { s1 };

            my_description.Functions[1] = new FunctionDescription();
            my_description.Functions[1].Name = "StopService";
            my_description.Functions[1].Description = "Stops a specified service in this node";
            my_description.Functions[1].ReturnType = "Boolean";
            my_description.Functions[1].parameters = new ParameterDescription[] { s1 };

            my_description.Functions[2] = new FunctionDescription();
            my_description.Functions[2].Name = "UploadService";
            my_description.Functions[2].Description = "Uploads a specified service in this node";
            my_description.Functions[2].ReturnType = "Boolean";
            my_description.Functions[2].parameters = new ParameterDescription[] { s1 };

            my_description.Functions[3] = new FunctionDescription();
            my_description.Functions[3].Name = "DeleteService";
            my_description.Functions[3].Description = "Deletes a specified service in this node";
            my_description.Functions[3].ReturnType = "Boolean";
            my_description.Functions[3].parameters = new ParameterDescription[] { s1 };

            my_description.Functions[4] = new FunctionDescription();
            my_description.Functions[4].Name = "IsStarted";
            my_description.Functions[4].Description = "Tells if a specified service is started or not";
            my_description.Functions[4].ReturnType = "Boolean";
            my_description.Functions[4].parameters = new ParameterDescription[] { s1 };

            my_description.Functions[5] = new FunctionDescription();
            my_description.Functions[5].Name = "ListServices";
            my_description.Functions[5].Description = "List all the services in this node";
            // ListServices and GetSubscriptionList take no arguments, so their parameters stay
            // unset.
            my_description.Functions[5].ReturnType = "String[]";

            my_description.Functions[6] = new FunctionDescription();
            my_description.Functions[6].Name = "GetServiceDescription";
            my_description.Functions[6].Description = "Gets the ServiceDescription of a specified service in this node";
            my_description.Functions[6].ReturnType = "Marea.ServiceDescription";
            my_description.Functions[6].parameters = new ParameterDescription[] { s1 };

            my_description.Functions[7] = new FunctionDescription();
            my_description.Functions[7].Name = "GetSubscriptionList";
            my_description.Functions[7].Description = "Gets the active subscriptions in this node";
            my_description.Functions[7].ReturnType = "Marea.Subscription[]";

            return my_description;
        }
	}
}
