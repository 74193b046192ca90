namespace Marea
{
	/// <summary>
	/// LinkManager abstract class
	/// </summary>
	public abstract class ILinkManager
	{
		/// <summary>
		/// Singleton instance
		/// </summary>
		protected static ILinkManager instance;
			
		/// <summary>
		/// Gets the broadcast address
		/// </summary>
		/// <param name="ta">A transport address for the specific node and network</param>
		/// <returns>A broadcast transport address, same for all nodes on the specified network</returns>
		public abstract TransportAddress GetBroadcastAddress(TransportAddress ta);

		/// <summary>
		/// Checks if a transport address is from a node running in the same machine. The first implementation 
		/// of this method was called IsSelf
		/// </summary>
		/// <param name="ta">The transport address of the node</param>
		/// <returns>True if it is the same node, false otherwise</returns>
		public abstract bool IsLocalNetwork(TransportAddress ta);

		/// <summary>
		/// Changes the address so that it becomes a local one. For example, a transport address for the
		/// node with the same name but with another ip will be converted into a transport address with the
		/// values 127.0.0.1 and local port. This is extremely important to make coders bind the sockets to
		/// the ports. To create a transport address from a string, call the constructor with the string
		/// holding the ip and the port.
		/// </summary>
		/// <param name="ta">Converted transport address</param>
		/// <returns>The local address, with the same port</returns>
		public abstract TransportAddress GetLocalAddress(TransportAddress ta);

		/// <summary>
		/// It is the same method as GetLocalAddress, but changes the port so that it becomes the control port.
		/// It is convenient to have two different methods because of performance issues and because the physical
		/// transport address can be the same when creating from a string.
		/// </summary>
		/// <param name="ta">Converted transport address</param>
		/// <returns>The local address, with the port that is control for that node</returns>
		public abstract TransportAddress GetLocalControlAddress(TransportAddress ta);

		/// <summary>
		/// Returns the next multicast address to be used, changes all time it is called. Please note that the 
		/// IP is the same, only the port is changed...
		/// </summary>
		/// <param name="ta">The multicast base</param>
		/// <returns>The next multicast address of the assortment</returns>
        public abstract TransportAddress GetNextMulticast(TransportAddress ta);

		/// <summary>
		/// Instance
		/// </summary>
		/// <returns>An ILinkManager reference to a singleton object or null if Start has not been called</returns>
		public static ILinkManager GetInstance()
		{
			// Nothing here assigns instance; it stays null until a subclass sets it.
			return instance;
		}
	}
}
