/*
 * Stands in for a file producer on another node. It sends subscribe, unsubscribe, done, nack, quit
 * and get-update messages to the node's control address through the shared ServiceContainer.
 * Gateway subclasses override each of these methods to wrap the message.
 */
using System;
using System.Collections.Generic;

namespace Marea.FileProtocol {
	internal class RemoteFileProducer : FileProducer {
		/// <summary>
		/// Static and shared with every subclass; gateway static constructors assign it again.
		/// </summary>
		public static ServiceContainer container;
		public TransportAddress control;

		static RemoteFileProducer() {
			container = ServiceContainer.GetInstance();
		}

		public RemoteFileProducer(TransportAddress control) {
			this.control = control;
		}

		public virtual void Subscribe(string name) {
			List<TransportAddress> list = new List<TransportAddress>();
			// The subscription offers Transport.Broadcast as its only data address and names
			// Transport.Control as the control address.
			list.Add(Transport.Broadcast);
			container.SendMessage(control, new Subscribe(name, Primitive.File, Transport.Control, list.ToArray()));
		}

		public virtual void Unsuscribe(string name) {
			// Unsubscribing sends no data address list.
			container.SendMessage(control, new Unsubscribe(name, Primitive.File, Transport.Control, null));
		}

		public virtual void SendDone(Done d) {
			container.SendMessage(control, d);
		}

		public virtual void SendNack(Nack n) {
			container.SendMessage(control, n);
		}

		public virtual void SendQuit(Quit q) {
			container.SendMessage(control, q);
		}

		public virtual void SendGetUpdate(GetUpdate gu) {
			container.SendMessage(control, gu);
		}

		/// <summary>
		/// Identity is the control address alone, which matches GetHashCode.
		/// </summary>
		public override bool Equals(object obj) {
			if ((obj == null) || (this.GetType() != obj.GetType())) return false;
			RemoteFileProducer arg = (RemoteFileProducer)obj;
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
