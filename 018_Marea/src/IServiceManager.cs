namespace Marea
{
	/// <summary>
	/// IServiceManager interface
	/// </summary>
	public interface IServiceManager
	{
		/// <summary>
		/// Initialize method
		/// </summary>
		/// <param name="container">Container instance</param>
		void Initialize(IServiceContainer container);

		/// <summary>
		/// Initializes all services on MAREA
		/// </summary>
		void InitializeServices();

		/// <summary>
		/// Shudowns all services on MAREA
		/// </summary>
		void ShutdownServices();

		/// <summary>
		/// Starts a service based on its name
		/// </summary>
		/// <param name="name">Name of the service</param>
		/// <returns>True if the service was started, false otherwise</returns>
		bool StartService(string name);

		/// <summary>
		/// Stops a service based on its name
		/// </summary>
		/// <param name="name">Name of the service</param>
		/// <returns>True if the service was stopped, false otherwise</returns>
		bool StopService(string name);

		/// <summary>
		/// Indication as to whether a service is running or not
		/// </summary>
		/// <param name="name">Name of the service</param>
		/// <returns>True if it is running, false otherwise</returns>
		bool IsServiceStarted(string name);

		/// <summary>
		/// Returns all services registered
		/// </summary>
		/// <returns>An array of ServiceStatus</returns>
		ServiceStatus[] GetServices();
	}
}
