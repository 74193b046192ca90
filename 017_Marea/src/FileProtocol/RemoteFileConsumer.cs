/*
 * Stands in for a file consumer on another node. Each method sends one file-protocol message to
 * the remote control address through the shared ServiceContainer. The methods are virtual so that
 * gateway subclasses can wrap the messages instead.
 */
using System;

namespace Marea.FileProtocol {
	internal class RemoteFileConsumer : FileConsumer {
		/// <summary>
		/// Static, so one container serves this class and every subclass; subclass static
		/// constructors assign it again.
		/// </summary>
		public static ServiceContainer container;
		public TransportAddress control;
		public TransportAddress data;

		static RemoteFileConsumer() {
			container = ServiceContainer.GetInstance();
		}

		public RemoteFileConsumer(TransportAddress control) {
			this.control = control;
		}

		public virtual void SendTransferDescription(TransferDescription td) {
			container.SendMessage(control, td);
		}

		public virtual void SendStatusRequest(StatusRequest sr) {
			container.SendMessage(control, sr);
		}
		
		public virtual void SendDialogueError(string name) {
			// The error carries Transport.Control as its control address, where the gateway
			// version uses its link's local address.
			container.SendMessage(control, new DialogueError(name, 
			                                                 Primitive.File, 
			                                                 Transport.Control));
		}

		public virtual void SendQuit(Quit q) {
			container.SendMessage(control, q);
		}

		/// <summary>
		/// Equality and hashing use only the control address; the data address is not compared.
		/// </summary>
		public override bool Equals(object obj) {
			if ((obj == null) || (this.GetType() != obj.GetType())) return false;
			RemoteFileConsumer arg = (RemoteFileConsumer)obj;
			if (control.Equals(arg.control)) {
				return true;
			}
			else return false;
		}

		public override int GetHashCode() {
			return control.GetHashCode();
		}

	}
}
