using System;
using System.IO;

namespace Marea
{
	/// <summary>
	/// IServiceContainer interface
	/// </summary>
	public interface IServiceContainer
	{
		/// <summary>
		/// Fires an event based on its name
		/// </summary>
		/// <param name="name">The name of the event</param>
		/// <param name="value">Event value</param>
		void EventFired(string name, object value);

		/// <summary>
		/// Fires an event based on its ID
		/// </summary>
		/// <param name="id">Event Unique ID</param>
		/// <param name="value">Event value</param>
		void EventFired(int id, object value);

		/// <summary>
		/// Initialize Service Container
		/// </summary>
		void Initialize();

		/// <summary>
		/// Message received: triggered by coders
		/// </summary>
		/// <param name="m">Message received</param>
		/// <param name="ta">The remote address that sent the message</param>
		void MessageReceived(Message m, TransportAddress ta);

		/// <summary>
		/// Pubish a variable: changes it to active mode
		/// </summary>
		/// <param name="name">Name of the variable</param>
		/// <param name="s">Service that publishes the variable</param>
		void PublishVariable(string name, IService s);

		/// <summary>
		/// Publish an event: changes it to active mode
		/// </summary>
		/// <param name="name">Name of the event</param>
		/// <param name="s">Service that published the event</param>
		void PublishEvent(string name, IService s);

		/// <summary>
		/// Registers a service: makes it visible and active for maintance
		/// </summary>
		/// <param name="service">Service to be registered</param>
		void RegisterService(IService service);

		/// <summary>
		/// Sends a message to a computer
		/// </summary>
		/// <param name="t">Destination address</param>
		/// <param name="m">Message to be sent</param>
		void SendMessage(TransportAddress t, object m);

		/// <summary>
		/// Shutdown the container: stop services, release resources, stop the coders and transports
		/// </summary>
		void Shutdown();

		/// <summary>
		/// Subscribe a variable
		/// </summary>
		/// <param name="name">Name of the variable</param>
		/// <param name="service">Service that subscribes</param>
		void SubscribeVariable(string name, IService service);

		/// <summary>
		/// Subscribe an event
		/// </summary>
		/// <param name="name">Name of the event</param>
		/// <param name="service">Service that subscribes</param>
		void SubscribeEvent(string name, IService service);

		/// <summary>
		/// Unpublish a variable: makes it inactive
		/// </summary>
		/// <param name="name">Name of the variable</param>
		/// <param name="s">Service that published the variable</param>
		void UnpublishVariable(string name, IService s);

		/// <summary>
		/// Unpublish an event: makes it inactive
		/// </summary>
		/// <param name="name">Name of the event</param>
		/// <param name="s">Service that published the event</param>
		void UnpublishEvent(string name, IService s);

		/// <summary>
		/// Unregisteres a service: makes it inactive and hidden
		/// </summary>
		/// <param name="service">Service to be unregistered</param>
		void UnregisterService(IService service);

		/// <summary>
		/// Unsubscribe a variable
		/// </summary>
		/// <param name="name">Name of the variable</param>
		/// <param name="service">Service that unsubscribes the variable</param>
		void UnsubscribeVariable(string name, IService service);

		/// <summary>
		/// Unsubscribe an event
		/// </summary>
		/// <param name="name">Name of the event</param>
		/// <param name="service">Service that unsubscribes the event</param>
		void UnsubscribeEvent(string name, IService service);

		/// <summary>
		/// Notify that the variable changed on the publisher side
		/// </summary>
		/// <param name="name">Name of the variable</param>
		/// <param name="value">New value of the variable</param>
		void VariableChange(string name, object value);

		/// <summary>
		/// Notify that the variable changed on the publisher side
		/// </summary>
		/// <param name="id">Unique variable id</param>
		/// <param name="value">New value of the variable</param>
		void VariableChange(int id, object value);

		/// <summary>
		/// Make a function public to all other services in the network
		/// </summary>
		/// <param name="name">Name of the function</param>
		/// <param name="s">Service that should be publishing the function</param>
		void PublishFunction(string name, IService s);

		/// <summary>
		/// Process a message
		/// </summary>
		/// <param name="m">Message object</param>
		/// <param name="ta">The remote address that must receive the reply</param>
		void ProcessMessage(Message m, TransportAddress ta);

		/// <summary>
		/// Unpublish a function making it unavailable to the network
		/// </summary>
		/// <param name="name">Name of the function</param>
		/// <param name="s">Service that should be publishing the function</param>
		void UnpublishFunction(string name, IService s);

		/// <summary>
		/// Call a function, do not wait for output
		/// </summary>
		/// <param name="name">Name of the function</param>
		/// <param name="service">The service that calls de function</param>
		/// <param name="parameters">Array of parameters</param>
		void CallFunction(string name, IService service, params object[] parameters);

		/// <summary>
		/// Call a function: harder version of the same function above
		/// </summary>
		/// <param name="name">Name of the function</param>
		/// <param name="service">Service that calls the function</param>
		/// <param name="parameters">Array of parameters</param>
		/// <returns>Response from the service that provides the function</returns>
		/// <remarks>You must wait for the response...</remarks>
		object CallFunctionT(string name, IService service, params object[] parameters);

		/// <summary>
		/// Publishes a file (by file path)
		/// </summary>
		/// <param name="name">Name associated with the file</param>
		/// <param name="filename">File pathname</param>
		/// <param name="s">Instance to the service that is publishing the file</param>
		/// <returns>File Identifier</returns>
		FileId PublishFile(string name, string filename, IService s);

		/// <summary>
		/// Publishes a file (as an ou already open stream)
		/// </summary>
		/// <param name="name">Name associated with the file</param>
		/// <param name="data">File stream</param>
		/// <param name="s">Instance to the service that is publishing the file</param>
		/// <returns>File Identifier</returns>
		FileId PublishFile(string name, Stream data, IService s);

		/// <summary>
		/// Unpublishes the file
		/// </summary>
		/// <param name="f">File id</param>
		void UnpublishFile(FileId f);

		/// <summary>
		/// Cancels the publication of the file
		/// </summary>
		/// <param name="f">File id</param>
		void CancelFile(FileId f);

		/// <summary>
		/// Updates the data of the file
		/// </summary>
		/// <param name="f">File id</param>
		/// <param name="data">Stream of data</param>
		void UpdateFile(FileId f, Stream data);

		/// <summary>
		/// Updates the file by opening the pointed file name
		/// </summary>
		/// <param name="f">File id</param>
		/// <param name="filename">Path to the file</param>
		void UpdateFile(FileId f, string filename);

		/// <summary>
		/// Subscribes a file by telling the destination given ins the stream
		/// </summary>
		/// <param name="name">File name</param>
		/// <param name="filename">File pathname</param>
		/// <returns>File id</returns>
		FileId GetFile(string name, string filename);

		/// <summary>
		/// Subscribes a file by its name
		/// </summary>
		/// <param name="name">File name</param>
		/// <param name="data">Stream to where to put the file</param>
		/// <returns>File id</returns>
		FileId GetFile(string name, Stream data);

        /// <summary>
        /// Gets all services running in the container in the form of descriptions
        /// It does not include the MAREA basic services like discovery, $main...
        /// </summary>
        /// <returns>A description of all the running not remote services</returns>
        ServiceDescription[] GetLocalServicesDescriptions();


		/// <summary>
		/// Gets the description of a service, given its name
		/// </summary>
		/// <param name="ServiceName">The name of the service</param>
		/// <returns>A ServiceDescription object or null if the service is not found</returns>
		ServiceDescription GetLocalServicesDescriptions(string ServiceName);

		
		/// <summary>
		/// Lists all services on the container
		/// </summary>
		/// <returns>An array of strings representing service names</returns>
		string[] ListServices();

		/// <summary>
		/// Starts a service by telling its name
		/// </summary>
		/// <param name="ServiceName">Name of a service</param>
		/// <returns>True if the service was started, false otherwise</returns>
        bool StartService(string ServiceName);

		/// <summary>
		/// Stops a service by instructing it by its name
		/// </summary>
		/// <param name="ServiceName">Name of a service</param>
		/// <returns>True if the service was stopped, false otherwise</returns>
        bool StopService(string ServiceName);

		/// <summary>
		/// Gets all services that have the variable published
		/// </summary>
		/// <param name="variable">Variable name</param>
		/// <returns>An array of IServices</returns>

        IService[] GetVariablePublishers(string variable); // List of nodes

        /// <summary>
		/// Gets all services that have the variable subscribed
		/// </summary>
		/// <param name="variable">Variable name</param>
		/// <returns>An array of IServices</returns>
		IService[] GetVariableConsumers(string variable);


        /// <summary>
		/// Gets all services that have the event published
		/// </summary>
		/// <param name="name">Event name</param>
		/// <returns>An array of IServices</returns>
        IService[] GetEventPublishers(string name); //List of nodes

	    /// <summary>
		/// Gets all services that have the event subscribed
		/// </summary>
		/// <param name="name">Event name</param>
		/// <returns>An array of IServices</returns>
        IService[] GetEventConsumers(string name);

        /// <summary>
		/// Gets all services that are calling a should-be published function within the local machine
		/// </summary>
		/// <param name="name">Function name</param>
		/// <returns>An array of service names</returns>
        string[] GetCallersOfFunctions(string name);

		/// <summary>
		/// Indication as to whether a service is started or not...
		/// </summary>
		/// <param name="ServiceName">The name of the service</param>
		/// <returns>True if the service is running, false otherwise</returns>
		bool IsStarted(string ServiceName);

		/// <summary>
		/// Returns all local subscriptions for service s
		/// </summary>
		/// <param name="s">The service being queried</param>
		/// <returns>An array of Subscription objects</returns>
		Subscription[] GetSubscriptions(IService s);

		/// <summary>
		/// Returns all local subscriptions
		/// </summary>
		/// <returns>An array of Subscription objects</returns>
		Subscription[] GetLocalSubscriptions(); 

		/// <summary>
		/// Enables Gateway process
		/// </summary>
		void EnableGateway();
	}
}
