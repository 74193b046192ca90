namespace Marea
{
	/// <summary>
	/// ITransport interface
	/// </summary>
	public interface ITransport
	{
		/// <summary>
		/// Start method
		/// </summary>
		/// <param name="coder">Coder instance</param>
		void Start(ICoder coder);

		/// <summary>
		/// Stop method
		/// </summary>
		void Stop();

		/// <summary>
		/// Send bytes based a transport address
		/// </summary>
		/// <param name="t">Transport address</param>
		/// <param name="data">Data to be sent</param>
		void Send(TransportAddress t, byte[] data);

		/// <summary>
		/// Returns the TransportAddress object associated with the Coder
		/// </summary>
		/// <returns>The transport address</returns>
		TransportAddress GetTransportAddress();
	}
}
