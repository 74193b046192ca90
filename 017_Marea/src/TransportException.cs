/*
 * Provides exceptions for transport failures. The send variant also keeps the target address and
 * the bytes that were being sent.
 */
using System;
using System.Xml.Serialization;

namespace Marea {
	[Serializable]
	public class TransportException : Exception {

		public TransportException() { }

		public TransportException(string message, Exception innerException) : base(message, innerException) { }
	}

	[Serializable]
	public class TransportSendException : TransportException {
		public TransportAddress ta;
		public byte[] data;

		/// <summary>
		/// Protected parameterless constructor; it leaves ta and data null.
		/// </summary>
		protected TransportSendException() { }

		public TransportSendException(string message, TransportAddress ta, byte[] data, Exception innerException) : base(message, innerException) {
			this.ta = ta;
			this.data = data;
		}
	}
}
