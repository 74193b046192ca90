/*
 * Acts as a publisher proxy for a node behind a gateway link. Subscribe, unsubscribe and call
 * requests go to the remote control address inside a GatewayMessage. Each request names as its
 * reply address the local control address that ILinkManager resolves for the link.
 */
using System;
using System.Collections.Generic;

namespace Marea {
	internal class GatewayPublisher : RemotePublisher {
		private TransportAddress localControl;
		
		static GatewayPublisher() {
			container = ServiceContainer.GetInstance();
		}

		public GatewayPublisher(TransportAddress control) : base(control) {
			localControl = ILinkManager.GetInstance().GetLocalControlAddress(control);
		}

		public override void Subscribe(string name, Primitive type) {
			List<TransportAddress> list = new List<TransportAddress>();
			// Starts from a clone of the local control address, so the stored address is unchanged
			// when its mode or ACK flag is adjusted.
			TransportAddress ta = localControl.Clone();
			switch (type) {
				// For variables, a serial link turns acknowledgement off and other links switch to
				// UDP. For events, a serial link forces acknowledgement and other links use TCP.
				case Primitive.Variable: 
					if (ta.transportMode == TransportMode.Serial) ((SerialTransportAddress)ta).forceACK = false;
					else ta.transportMode = TransportMode.UDP;
					list.Add(ta); 
					break;
				case Primitive.Event: 
					if (ta.transportMode == TransportMode.Serial) ((SerialTransportAddress)ta).forceACK = true;
					else ta.transportMode = TransportMode.TCP;
					list.Add(ta);
					break;
				// File subscriptions throw; any other type sends an empty address list.
				case Primitive.File: throw new NotImplementedException();
			}
			container.SendMessage(control, new GatewayMessage(new Subscribe(name, type, localControl, list.ToArray())));
		}

		public override void Unsuscribe(string name, Primitive type) {
			container.SendMessage(control, new GatewayMessage(new Unsubscribe(name, type, localControl, data)));
		}

		public override void Call(string name, object[] parameters, int idnum) {
			container.SendMessage(control, new GatewayMessage(new CallFunction(name, parameters, idnum, localControl)));
		}

		public override ServiceDescription GetDescription() {
			ServiceDescription sd = new ServiceDescription();
			sd.Name = "Gateway remote publisher Service";
			return sd;
		}
	}
}
