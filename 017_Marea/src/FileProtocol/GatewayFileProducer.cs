/*
 * Acts as a file-transfer producer proxy for a peer behind a gateway link. Each request goes to
 * the remote control address wrapped in a GatewayMessage. Subscribe, unsubscribe, done and quit
 * also carry the local control address that ILinkManager resolved for the link at construction.
 */
using System;
using System.Collections.Generic;

namespace Marea.FileProtocol {
	internal class GatewayFileProducer : RemoteFileProducer {
		public TransportAddress localControl;

		static GatewayFileProducer() {
			container = ServiceContainer.GetInstance();
		}

		public GatewayFileProducer(TransportAddress control) : base(control) {
			localControl = ILinkManager.GetInstance().GetLocalControlAddress(control);
		}

		public override void Subscribe(string name) {
			List<TransportAddress> list = new List<TransportAddress>();
			// Cloning leaves the stored control address unchanged while the copy's mode is set to
			// UDP; that copy is the only data address offered.
			TransportAddress ta = control.Clone();
			ta.transportMode = TransportMode.UDP;
			list.Add(ta);
			container.SendMessage(control, new GatewayMessage(new
                Subscribe(name, Primitive.File, localControl, list.ToArray())));
		}
		
		/// <summary>
		/// Unsubscribing sends no data address list.
		/// </summary>
		public override void Unsuscribe(string name) {
			container.SendMessage(control, new GatewayMessage(new
		                                                   Unsubscribe(name, Primitive.File, localControl, null)));
		}
		
		/// <summary>
		/// Done and Quit get the local control address stamped on them, while Nack and GetUpdate
		/// are forwarded as they are.
		/// </summary>
		public override void SendDone(Done d) {
			d.Control = localControl;
			container.SendMessage(control, new GatewayMessage(d));
		}
		
		public override void SendQuit(Quit q) {
			q.Control = localControl;
			container.SendMessage(control, new GatewayMessage(q));
		}

		public override void SendNack(Nack n) {
			container.SendMessage(control, new GatewayMessage(n));
		}

		public override void SendGetUpdate(GetUpdate gu) {
			container.SendMessage(control, new GatewayMessage(gu));
		}
		
		/// <summary>
		/// Equality needs both addresses to match, and GetHashCode sums both hashes, so equal
		/// objects hash alike.
		/// </summary>
		public override bool Equals(object obj) {
			if ((obj == null) || (this.GetType() != obj.GetType())) return false;
			GatewayFileProducer arg = (GatewayFileProducer)obj;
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
