namespace Marea
{
	/// <summary>
	/// Interface for services, can be used in custom services, facades or wrapper classes
	/// </summary>
	public interface IService
	{
		/// <summary>
		/// This method is called by the virtual machine when MAREA is instructed to start
		/// the service. This method must create all variables, events and functions, but
		/// it does not have to set them as active
		/// </summary>
		/// <param name="container">Service Container</param>
		bool Start(IServiceContainer container);

		/// <summary>
		/// This method should make the service not work any longer, and release all its
		/// resources (for instance, remove subscriptions, clear buffers, and all that). When
		/// the stoping is finished, the service must remain started, waiting for calls to
		/// process variables or events. This method returns true or false depending wether
		/// it could stop or not (in some cases may need those indications).
		/// </summary>
		bool Stop(IServiceContainer container);

		/// <summary>
		/// Called to process variables when they become subscribed
		/// </summary>
		/// <param name="id">Variable Unique ID</param>
		/// <param name="value">New Variable Value</param>
		void VariableChanged(string id, object value);

		/// <summary>
		/// Called to process events when they occur and are subscribed to
		/// </summary>
		/// <param name="id">Event Unique ID</param>
		/// <param name="value">Event value</param>
		void EventFired(string id, object value);

		/// <summary>
		/// Invokes a function that is called by another service
		/// </summary>
		/// <param name="id">Function unique ID</param>
		/// <param name="parameters">List of parameters to the funciton</param>
		/// <returns>If the function has a return type, it must resturn an equivalent object</returns>
		object FunctionCall(string id, object[] parameters);

		/// <summary>
		/// Method that returns a description of the service
		/// </summary>
		/// <returns>The service description</returns>
		ServiceDescription GetDescription();
	}
}
