/*
 * Sends file-transfer consumer messages to a remote control address. Each message is wrapped in a
 * GatewayMessage. Transfer descriptions and dialogue errors also carry the local control address
 * for the link, which ILinkManager looks up once at construction.
 */
using System;

namespace Marea.FileProtocol {
	internal class GatewayFileConsumer : RemoteFileConsumer {
		public TransportAddress localControl;

		static GatewayFileConsumer() {
			// Assigns the static container declared by RemoteFileConsumer, a single field shared
			// by every remote file consumer.
			container = ServiceContainer.GetInstance(); // overrides
		}
		
		public GatewayFileConsumer(TransportAddress control) : base(control) {
			this.localControl = ILinkManager.GetInstance().GetLocalControlAddress(control);
		}

		// add local (control)address and serialize everything in a gatewaymsg
		public override void SendTransferDescription(TransferDescription td) {
			// Replaces the description's control address with this link's local one before
			// wrapping it; status requests and quits are sent unchanged.
			td.Control = localControl;
			container.SendMessage(control, new GatewayMessage(td));
		}

		public override void SendStatusRequest(StatusRequest sr) {
			container.SendMessage(control, new GatewayMessage(sr));
		}

		public override void SendDialogueError(string name) {
			container.SendMessage(control, new GatewayMessage(new DialogueError(name, 
			                                                                    Primitive.File,
			                                                                    localControl)));
		}

		public override void SendQuit(Quit q) {
			container.SendMessage(control, new GatewayMessage(q));
		}

		/// <summary>
		/// Two consumers are equal only when both the remote and the local control addresses match.
		/// GetHashCode sums the same two hashes, so equal objects hash alike.
		/// </summary>
		public override bool Equals(object obj) {
			if ((obj == null) || (this.GetType() != obj.GetType())) return false;
			GatewayFileConsumer arg = (GatewayFileConsumer)obj;
			if (control.Equals(arg.control) && localControl.Equals(arg.localControl)) {
				return true;
			}
			else return false;
		}

		public override int GetHashCode() {
			return control.GetHashCode()+localControl.GetHashCode();
		}

	}
}
