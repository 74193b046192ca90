namespace Marea
{
	/// <summary>
	/// ServiceStatus
	/// </summary>
	public class ServiceStatus
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="s"></param>
		/// <param name="instanceName"></param>
		public ServiceStatus(IService s, string instanceName)
		{
			this.s = s;

			this.instanceName = instanceName;

			// A new status always starts as not started, whatever state the service is actually
			// in.
			started = false;
		}

		/// <summary>
		/// IService
		/// </summary>
		public IService s;

		/// <summary>
		/// Instance Name
		/// </summary>
		public string instanceName;

		/// <summary>
		/// Indication as to whether the service is started or not
		/// </summary>
		public bool started;
	}
}
