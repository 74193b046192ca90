namespace Marea
{
	/// <summary>
	/// Coder interface
	/// </summary>
	public interface ICoder
	{
		/// <summary>
		/// Start method
		/// </summary>
		/// <param name="container">Container instance</param>
		/// <param name="transport">Transport address</param>
		void Start(IServiceContainer container, ITransport transport);

		/// <summary>
		/// Stop method
		/// </summary>
		void Stop();

		/// <summary>
		/// Send method
		/// </summary>
		/// <param name="t">Transport Address</param>
		/// <param name="m">Message Contents</param>
		void Send(TransportAddress t, Message m);

		/// <summary>
		/// DataReceived method
		/// </summary>
		/// <param name="data">Data bytes</param>
		/// <param name="offset">Offset number</param>
		/// <param name="length">Bytes length</param>
		/// <param name="ta">Transport Address</param>
		void DataReceived(byte [] data, int offset, int length, TransportAddress ta);
	}
}
