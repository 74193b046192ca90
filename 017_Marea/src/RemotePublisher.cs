/*
 * Acts as a proxy for a publisher on another node. Subscribe, unsubscribe and function-call
 * requests go to its control address through the shared ServiceContainer, naming Transport.Control
 * as the reply address. Incoming data callbacks are ignored. Gateway subclasses override the
 * virtual methods.
 */
using System;
using System.Collections.Generic;

namespace Marea {
	internal class RemotePublisher : IService {
		static RemotePublisher() {}

		public RemotePublisher(TransportAddress control){
			this.control = control;
			container = ServiceContainer.GetInstance();
		}

		/// <summary>
		/// Static and reassigned by each constructor and by subclass static constructors, so all
		/// instances share one container.
		/// </summary>
		public static ServiceContainer container;
		public TransportAddress control;
		/// <summary>
		/// May be null, which Equals and GetHashCode both handle.
		/// </summary>
		public TransportAddress data;
		
		public virtual void Subscribe(string name, Primitive type) {
			List<TransportAddress> list = new List<TransportAddress>();
			switch (type) {
				// Variables are requested on Transport.Broadcast and events on Transport.Control.
				// Files throw, and any other type sends an empty list.
				case Primitive.Variable: list.Add(Transport.Broadcast); 
					break;
				case Primitive.Event: list.Add(Transport.Control);
					break;
				case Primitive.File: throw new NotImplementedException();
			}
			container.SendMessage(control, new Subscribe(name, type, Transport.Control, list.ToArray()));
		}

		public virtual void Unsuscribe(string name, Primitive type) {
			container.SendMessage(control, new Unsubscribe(name, type, Transport.Control, data));
		}

		public virtual void Call(string name, object[] parameters, int idnum) {
			container.SendMessage(control, new CallFunction(name, parameters, idnum, Transport.Control));
		}

		public bool Start(IServiceContainer container) {return true;}

		public bool Stop(IServiceContainer container) {return true;}

		/// <summary>
		/// Data callbacks do nothing, because a publisher proxy only sends requests.
		/// </summary>
		public void VariableChanged(string name, object o) {}

		public void EventFired(string id, object value) {}

		public object FunctionCall(string id, object[] parameters) {return null;}

		public virtual ServiceDescription GetDescription() {
			ServiceDescription sd = new ServiceDescription();
			sd.Name = "Remote publisher Service";
			return sd;
		}

		
		public override bool Equals(object obj) {
			if ((obj == null) || (this.GetType() != obj.GetType())) return false;
			RemotePublisher arg = (RemotePublisher)obj;
			// Two null data addresses count as equal and one null as unequal; otherwise
			// data.Equals decides. After that, the control addresses must match too.
			if (data == null || arg.data == null) {
				if (data != arg.data) {
					return false;
				}
			}
			else {
				if (!data.Equals(arg.data)) {
					return false;
				}
			}
			if (arg.control.Equals(control)) {
				return true;
			}
			else return false;
		}
		
		public override int GetHashCode() {
			// Null data contributes 0, so the hash agrees with the null handling in Equals.
			return (data == null ? 0 : data.GetHashCode()) + control.GetHashCode();
		}
	}
}
