/*
 * Relays discovery and publication traffic between the local network and remote gateways. Start
 * broadcasts a GatewayDiscover on each non-local up link. MessageReceived answers each discover
 * with a GatewayPublish and records each remote gateway once per Id in the gateways list. For a
 * gateway it has not seen before, it sends Discover messages to it. Gateway-wrapped messages are
 * unwrapped and handed to the container, and Publish, Unpublish and Discover are rebroadcast
 * locally. Local Publish, Unpublish and Discover messages go, wrapped, to every known gateway.
 */
using System;
using System.Collections.Generic;

namespace Marea.Gateway
{
    public class LocalGateway
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger("Marea.Gateway");

        /// <summary>
        /// Public toggle read by PrintMessageInfo; while it is false, nothing is printed.
        /// </summary>
        public bool PrintInfo = false;

        private IServiceContainer container;

        /// <summary>
        /// Holds one RemoteGateway per distinct Id. A gateway seen again on another interface gets
        /// that address added to its existing entry instead of a new entry.
        /// </summary>
        private List<RemoteGateway> gateways;
        private LaneManager lanes;
        private LinkManager links;


        public LocalGateway(IServiceContainer container, LaneManager lanes, LinkManager links)
        {
            this.gateways = new List<RemoteGateway>();

            this.container = container;
            this.lanes = lanes;
            this.links = links;
        }

        #region LocalGateway-Public Methods

        /// <summary>
        /// Discovery is sent only on links that are not local. A receiving gateway answers with a
        /// GatewayPublish, which MessageReceived handles.
        /// </summary>
        public void Start()
        {
            foreach (Link l in links.GetUpLinks()) {
                if (!l.isLocal) {
                    lanes.Send(l.GetBroadcastAddress(), new GatewayDiscover(l.GetControlAddress(), Transport.Control));
                }
            }
        }

        /// <summary>
        /// Branches by message kind: gateway-wrapped messages first, then gateway discovery and
        /// publication, then plain messages by where they came from. Plain messages from the local
        /// network or a multicast address are processed, and anything else is only logged.
        /// </summary>
        public void MessageReceived(Message m, TransportAddress ta)
        {
            if (m is GatewayMessage) {
                Message msg = ((GatewayMessage)m).m;
                PrintMessageInfo(m);

                // The container processes the inner message before BroadcastToLocals rewrites the
                // control address of a Publish or Unpublish on the same object, so the container
                // sees the address as received.
                container.ProcessMessage(msg, ta);

                if (msg is Publish || msg is Unpublish || msg is Discover) {
                    BroadcastToLocals(msg, ta);
                }
            } else {
                if (m is GatewayDiscover) {
                    PrintMessageInfo(m);
                    GatewayDiscover gd = (GatewayDiscover)m;
                    TransportAddress ta_res = links.GetLocalControlAddress(gd.control);
                    // The reply goes out before the known-gateway check, so a repeated discover is
                    // still answered.
                    lanes.Send(gd.control, new GatewayPublish(ta_res, Transport.Control));

                    foreach (RemoteGateway aux in gateways) {
                        if (aux.Id.Equals(gd.id)) {
                            aux.AddInterface(gd.control);
                            // A known Id only gains the interface. Returning here skips
                            // DiscoverNodeManagers, which runs only when a new gateway is added.
                            return;
                        }
                    }
                    gateways.Add(new RemoteGateway(links, gd.control, gd.id));
                    DiscoverNodeManagers(gd.control);

                } else if (m is GatewayPublish) {
                    PrintMessageInfo(m);
                    GatewayPublish gp = (GatewayPublish)m;
                    foreach (RemoteGateway aux in gateways) {
                        if (aux.Id.Equals(gp.id)) {
                            aux.AddInterface(gp.control);
                            return;
                        }
                    }
                    gateways.Add(new RemoteGateway(links, gp.control, gp.id));
                    DiscoverNodeManagers(gp.control);

                } else if (links.IsLocalNetwork(ta)) {
                    PrintMessageInfo(m);

                    container.ProcessMessage(m, ta);
                    if (m is Publish || m is Unpublish || m is Discover) {
                        BroadcastToGateways(m);
                    }

                } else if (((ta is IpTransportAddress) && Transport.IsMulticastIP(((IpTransportAddress)ta).ipEndPoint.Address))) {
                    PrintMessageInfo(m);
                    container.ProcessMessage(m, ta);
                } else {
                    System.Console.ForegroundColor = ConsoleColor.Yellow;
                    log.Info("Ignoring message (" + m.GetType().Name + ") ...");
                    System.Console.ResetColor();
                }
            }
        }

        /// <summary>
        /// Sends locally first, then forwards Publish, Unpublish and Discover to the gateways.
        /// Forwarding overwrites the control address of a Publish or Unpublish on the caller's own
        /// object.
        /// </summary>
        public void SendMessage(TransportAddress t, Message m)
        {
            lanes.Send(t, m);

            if (m is Publish || m is Unpublish || m is Discover) {
                BroadcastToGateways(m);
            }
        }

        #endregion

        #region LocalGateway-Private Methods

        /// <summary>
        /// Sends three Discover messages named "*", one each for Variable, Event and Invocation,
        /// wrapped and routed through the container rather than straight to the lanes.
        /// </summary>
        private void DiscoverNodeManagers(TransportAddress ta)
        {
            container.SendMessage(ta, new GatewayMessage(new Discover("*", Primitive.Variable)));
            container.SendMessage(ta, new GatewayMessage(new Discover("*", Primitive.Event)));
            container.SendMessage(ta, new GatewayMessage(new Discover("*", Primitive.Invocation)));
        }

        #endregion

        #region LocalGateway-Debug
        public void PrintKnownGateways()
        {
            System.Console.WriteLine("------------------------------------------------------");
            System.Console.WriteLine("Known gateways:");
            System.Console.ForegroundColor = ConsoleColor.Green;
            if (gateways.Count == 0) {
                System.Console.WriteLine("None.");
            } else {
                foreach (RemoteGateway rg in gateways) {
                    rg.PrintInfo();
                }
            }
            System.Console.ResetColor();
            System.Console.WriteLine("------------------------------------------------------");
        }

        /// <summary>
        /// For a GatewayMessage it prints the wrapper, then recurses on the inner message, whose
        /// branch ends the line and resets the color.
        /// </summary>
        public void PrintMessageInfo(Message m)
        {
            if (!PrintInfo) return;

            System.Console.ForegroundColor = ConsoleColor.Magenta;
            System.Console.Write("Message type: {0} | ", m.ToString());
            if (m is GatewayMessage) {
                System.Console.Write(">>>  ");
                PrintMessageInfo(((GatewayMessage)m).m);
                System.Console.ResetColor();
            } else {

                if (m is Publish) {
                    System.Console.Write("Name: {0} | Primitive: {1} | @Control: {2} |", ((Publish)m).name, ((Publish)m).primitive, ((Publish)m).control.ToString());

                } else if (m is Subscribe) {
                    System.Console.Write("Name: {0} | Primitive: {1} | @Control: {2}) ", ((Subscribe)m).name, ((Subscribe)m).primitive, ((Subscribe)m).control.ToString());
                    for (int i = 0; i < ((Subscribe)m).data.Length; i++) {
                        System.Console.Write("| @Data_{0}: {1}", i, ((Subscribe)m).data[i].ToString());
                    }

                } else if (m is Discover) {
                    System.Console.Write("Name: {0} | Primitive: {1} ", ((Discover)m).name, ((Discover)m).primitive);

                } else if (m is SubscribeACK) {
                    System.Console.Write("Name: {0} | Primitive: {1} | @Data Selected: {2}", ((SubscribeACK)m).name, ((SubscribeACK)m).primitive, ((SubscribeACK)m).data.ToString());

                } else if (m is SlowData) {
                    System.Console.Write("Name: {0} | Primitive: {1}", ((SlowData)m).name, ((SlowData)m).primitive);

                } else if (m is Unpublish) {
                    System.Console.Write("Name: {0} | Primitive: {1} | @Control: {2} |", ((Unpublish)m).name, ((Unpublish)m).primitive, ((Unpublish)m).control.ToString());

                } else if (m is Unsubscribe) {
                    if (((Unsubscribe)m).data == null) {
                        System.Console.Write("Name: {0} | Primitive: {1} | @Control: {2} ({3}) | (not ACK'ed)", ((Unsubscribe)m).name, ((Unsubscribe)m).primitive, ((Unsubscribe)m).control.ToString(), ((Unsubscribe)m).control.transportMode.ToString());
                    } else {
                        System.Console.Write("Name: {0} | Primitive: {1} | @Control: {2} ({3}) | @Data: {4}", ((Unsubscribe)m).name, ((Unsubscribe)m).primitive, ((Unsubscribe)m).control.ToString(), ((Unsubscribe)m).control.transportMode.ToString(), ((Unsubscribe)m).data.ToString());
                    }
                }
                System.Console.WriteLine();
                System.Console.ResetColor();
            }
        }
        #endregion

        /// <summary>
        /// For each gateway it picks the best link. For a Publish or Unpublish, it sets control to
        /// this node's local control address for that link, rewriting the same message object on
        /// each pass. Any type other than Discover returns at the first gateway, so nothing is
        /// sent, and with no gateways nothing happens.
        /// </summary>
        private void BroadcastToGateways(Message m)
        {
            foreach (RemoteGateway rg in gateways) {
                TransportAddress ta = rg.GetBestLink();
                if (m is Publish) {
                    ((Publish)m).control = links.GetLocalControlAddress(ta);

                } else if (m is Unpublish) {
                    ((Unpublish)m).control = links.GetLocalControlAddress(ta);

                } else if (!(m is Discover)) {
                    return;
                }
                lanes.Send(ta, new GatewayMessage(m));
            }

        }

        /// <summary>
        /// Replaces the control address of a Publish or Unpublish with Transport.Control before
        /// broadcasting; a Discover goes out unchanged.
        /// </summary>
        private void BroadcastToLocals(Message m, TransportAddress ta)
        {
            if (m is Publish) {
                ((Publish)m).control = Transport.Control;

            } else if (m is Unpublish) {
                ((Unpublish)m).control = Transport.Control;
            }

            lanes.Send(Transport.Broadcast, m);
        }

    }
}
