using System;

namespace Marea
{
	/// <summary>
	/// Primitives
	/// </summary>
    [Serializable]
	public enum Primitive
    {
        /// <summary>
        /// Serialized by position, so inserting or reordering members changes the values sent to
        /// older peers.
        /// </summary>
        Variable,
        Event,
        Invocation,
        File
    }

	/// <summary>
	/// Transport Mode
	/// </summary>
    public enum TransportMode
    {
        /// <summary>
        /// Changing the order changes the numeric value of each mode.
        /// </summary>
        UDP,
		TCP,
		PersistentTCP,
		Serial
    }

	/// <summary>
	/// Transport Address
	/// </summary>
	[Serializable]
	public abstract class TransportAddress
    {
		/// <summary>
		/// Transport Mode
		/// </summary>
		public TransportMode transportMode;

		/// <summary>
		/// Clone
		/// </summary>
		/// <returns>a clone of the object</returns>
		public abstract TransportAddress Clone();

		/// <summary>
		/// Get Address
		/// </summary>
		/// <returns>the address as a string</returns>
		public abstract string GetAddress();
		
		/// <summary>
		/// Compares two network indentifiers 
		/// </summary>
		/// <param name="ta">Transport Address to be compared</param>
		/// <returns>True if they are the same</returns>
		public abstract bool IsSameNetwork(TransportAddress ta);
	}
}
