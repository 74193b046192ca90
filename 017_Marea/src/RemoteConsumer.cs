/*
 * Acts as a service that forwards data to a consumer on another node. Variable changes and fired
 * events go as SlowData to the data address. Subscription acknowledgements go to the first control
 * address. Gateway subclasses wrap these messages.
 */
using System.Collections.Generic;

namespace Marea {
	internal class RemoteConsumer : IService {
		/// <summary>
		/// A list, so several control addresses can share one data address, and GetDescription
		/// reports their count. The constructor puts the first address at index 0, which
		/// SubscribeACK uses.
		/// </summary>
		public List<TransportAddress> control;
		public static ServiceContainer container;
		public TransportAddress data;

		public RemoteConsumer(TransportAddress data, TransportAddress control) {
			// Sets the static container on every construction; it is shared by all instances and
			// subclasses.
			container = ServiceContainer.GetInstance();
			this.control = new List<TransportAddress>();
			this.data = data;
			this.control.Add(control);
		}

		/// <summary>
		/// Start, Stop and FunctionCall only return fixed values; this object's work is forwarding.
		/// </summary>
		public bool Start(IServiceContainer container) {return true;}

		public bool Stop(IServiceContainer container) {return true;}

		public virtual void SubscribeACK(string name, Primitive type) {
			container.SendMessage(control[0], new SubscribeACK(name, type, data));
		}

		public virtual void VariableChanged(string name, object value) {
			container.SendMessage(data, new SlowData(name, value, Primitive.Variable));
		}

		public virtual void EventFired(string name, object value) {
			container.SendMessage(data, new SlowData(name, value, Primitive.Event));
		}

		public object FunctionCall(string id, object[] parameters) { return null; }

		public virtual ServiceDescription GetDescription() {
			ServiceDescription sd = new ServiceDescription();
			sd.Name = "Remote consumer Service ["+control.Count+" with same data address]";
			return sd;
		}
		
		public override bool Equals(object obj) {
			if ((obj == null) || (this.GetType() != obj.GetType())) return false;
			RemoteConsumer arg = (RemoteConsumer)obj;
			// Compares control lists without regard to order: the counts must match and each of
			// the other list's addresses must be present here. The hash comes from data alone,
			// which is consistent with this.
			if (arg.data.Equals(data) && control.Count == arg.control.Count) {
				foreach (TransportAddress ta in arg.control) {
					if (!control.Contains(ta)) {
						return false;
					}
				}
				return true;
			}
			else return false;
		}
		
		public override int GetHashCode() {
			return data.GetHashCode();
		}

	}
}
