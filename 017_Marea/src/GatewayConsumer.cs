/*
 * Acts as a remote consumer reached through a gateway link. Acknowledgements and data updates are
 * wrapped in GatewayMessage before sending. Acknowledgements go to the first control address and
 * data goes to the data address.
 */
namespace Marea {
	internal class GatewayConsumer : RemoteConsumer {

		static GatewayConsumer() {
			// Writes the container field declared by RemoteConsumer; the RemoteConsumer
			// constructor also sets it on each new instance.
			container = ServiceContainer.GetInstance(); // overrides
		}

		public GatewayConsumer(TransportAddress data, TransportAddress control) : base(data, control) {}

		public override void SubscribeACK(string name, Primitive type) {
			container.SendMessage(control[0], new GatewayMessage(new SubscribeACK(name, type, data)));
		}

		public override void VariableChanged(string name, object value) {
			container.SendMessage(data, new GatewayMessage(new SlowData(name, value, Primitive.Variable)));
		}

		public override void EventFired(string name, object value) {
			container.SendMessage(data, new GatewayMessage(new SlowData(name, value, Primitive.Event)));
		}

		public override ServiceDescription GetDescription() {
			ServiceDescription sd = new ServiceDescription();
			sd.Name = "Remote gateway consumer Service ["+control.Count+" with same data address]";
			return sd;
		}

		/// <summary>
		/// Equal when the data addresses match and the control lists have the same count, with
		/// every address of the other list present in this one in any order. GetHashCode uses only
		/// data, so equal objects share a hash.
		/// </summary>
		public override bool Equals(object obj) {
			if ((obj == null) || (this.GetType() != obj.GetType())) return false;
			RemoteConsumer arg = (RemoteConsumer)obj;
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
