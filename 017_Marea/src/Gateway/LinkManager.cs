/*
 * Builds this node's network links from network.xml and sorts them into available links (upLinks)
 * and unavailable ones (downLinks). Transports for every available link go into one lane
 * registered as "default", and a control transport address is chosen along the way. After
 * construction, the lookup methods map a TransportAddress to the first link on the same network.
 * They use that link to derive local, control and multicast addresses, or to decide whether the
 * network is local.
 */
using System;
using System.Collections.Generic;
using Marea;
using System.Xml;
using System.Net;
using System.IO.Ports;
using Marea.Coder;

namespace Marea.Gateway
{
    public class LinkManager : ILinkManager
    {
        private static readonly log4net.ILog log =
            log4net.LogManager.GetLogger("Marea.Gateway.Transport");

        /// <summary>
        /// Holds links that reported IsAvailable at construction. The lookup methods lock this list
        /// while walking it.
        /// </summary>
        private List<Link> upLinks;
        /// <summary>
        /// Holds links found unavailable at construction. Only IsLocalNetwork and PrintInterfaces
        /// read it.
        /// </summary>
        private List<Link> downLinks;

        public LinkManager(IServiceContainer container, LaneManager lanes)
        {
            // this instance should be visible to other network classes
            ILinkManager.instance = this;

            // initialize
            upLinks = new List<Link>();
            downLinks = new List<Link>();

            // read configuration file and create lists of links
            LoadConfiguration("network.xml");

            // check available and local links in upLinks list
            // remove not available links from upList to downList
            Lane default_lane = new Lane(container, new MareaCoder());
            // The loop runs from the end, so RemoveAt(i) only shifts entries that were already
            // visited. With three links, removing index 2 leaves indexes 0 and 1 in place.
            for (int i = upLinks.Count - 1; i >= 0; i--)
            {
                if (upLinks[i].IsAvailable())
                {
                    ITransport[] transports = upLinks[i].CreateTransports();
                    foreach (ITransport t in transports)
                    {
                        default_lane.AddTransport(t);

                        // update unspecified port number
                        if ((t is PersistentTCPTransport) || (t is TCPTransport))
                        {
                            // get port number
                            IpTransportAddress ta = (IpTransportAddress)t.GetTransportAddress();
                            (upLinks[i] as IpLink).controlPort = ta.ipEndPoint.Port;
                        }

                        // first local network is also control
                        if (upLinks[i].isLocal)
                        {
                            // On a local link, every transport except UDP and AP04Processor ones
                            // is passed to SetControlTransport.
                            if(!(t is UDPTransport) && !(t is AP04Processor))
                            {
                                TransportAddress ta = t.GetTransportAddress();
                                Transport.SetControlTransport(ta);
                            }
                        }
                    }
                }
                else
                {
                    if (upLinks[i].isLocal)
                    {
                        // Even when the local link is down, its configured control address is
                        // still set. This lets the node keep a control address when no network is
                        // present.
                        log.Warn("Local network is not available, running standalone?");
                        TransportAddress ta = upLinks[i].GetControlAddress();
                        Transport.SetControlTransport(ta);
                    }
                    downLinks.Add(upLinks[i]);
                    upLinks.RemoveAt(i);
                }
            }

            // notify to lane manager
            lanes.Add("default", default_lane);
        }

        public override TransportAddress GetBroadcastAddress(TransportAddress ta)
        {
            // Serial addresses are returned unchanged. Any other address type throws
            // NotImplementedException.
            if (ta is SerialTransportAddress)
                return ta;
            else
                throw new NotImplementedException();
        }

        public override TransportAddress GetLocalAddress(TransportAddress ta)
        {
            // Serial addresses are returned unchanged. For IP, a clone keeps the port and takes
            // this host's IP on the first up link on the same network. It returns null if no up
            // link matches.
            if (ta is SerialTransportAddress)
                return ta;
            else
            {
                IpTransportAddress clone = (IpTransportAddress)ta.Clone();

                lock (upLinks)
                {
                    foreach (Link l in upLinks)
                    {
                        if (l is IpLink && (l as IpLink).IsSameNetwork((IpTransportAddress)ta))
                        {
                            clone.ipEndPoint.Address = (l as IpLink).ip;
                            return clone;
                        }
                    }    
                }
                
                return null;
            }
        }

        public override TransportAddress GetLocalControlAddress(TransportAddress ta)
        {
            // A serial address comes back as a clone with forceACK set. An IP address is rewritten
            // to persistent TCP, with the matching link's local IP and controlPort. It returns
            // null when no up link shares the network.
            if (ta is SerialTransportAddress)
            {
                SerialTransportAddress clone = (SerialTransportAddress)ta.Clone();
                clone.forceACK = true;
                return clone;
            }
            else
            {
                IpTransportAddress clone = (IpTransportAddress)ta.Clone();

                lock (upLinks)
                {
                    foreach (Link l in upLinks)
                    {
                        if (l is IpLink && (l as IpLink).IsSameNetwork(clone))
                        {
                            clone.transportMode = TransportMode.PersistentTCP;
                            clone.ipEndPoint.Address = (l as IpLink).ip;
                            clone.ipEndPoint.Port = (l as IpLink).controlPort;
                            return clone;
                        }
                    }
                }

                return null;
            }
        }

        // Provide the list of up links.
        // Useful if other threads want to add transports to brand new lanes.
        internal List<Link> GetUpLinks()
        {
            // Returns the list itself, so callers see later changes and must take the same lock on
            // it that the lookups here use.
            return upLinks;
        }

        // Returns the link about a TransportAddress.
        public Link GetLink(TransportAddress ta)
        {
            // Serial links match on the port name and IP links match by network. The first match
            // in list order wins, and null means no match.
            lock (upLinks)
            {
                foreach (Link l in upLinks)
                {
                    if (l is SerialLink && ta is SerialTransportAddress && (l as SerialLink).port.Equals((ta as SerialTransportAddress).serialport))
                    {
                        return l;
                    }
                    if (l is IpLink && ta is IpTransportAddress && (l as IpLink).IsSameNetwork(ta as IpTransportAddress))
                    {
                        return l;
                    }
                }
            }
            return null;
        }

        // Similar to GetLocalAddress but returns the closest address.
        // Used when trying to create a new multicast address.
        public override TransportAddress GetNextMulticast(TransportAddress ta)
        {
            // The first up link on the same network produces the next multicast address. It
            // returns null if none matches.
            lock (upLinks)
            {
                foreach (Link l in upLinks)
                {
                    if (l.IsSameNetwork(ta))
                    {
                        return l.GetNextMulticast();
                    }
                }
            }
            return null;
        }

        // Returns if the network is local.
        public override bool IsLocalNetwork(TransportAddress ta)
        {
            // Up links are checked first, then down links, so a configured but unavailable network
            // is still classified. An address matching no link counts as not local. OutTransfer
            // treats that as a gateway transfer.
            Link l;
            foreach (Link d in upLinks)
            {
                l = d as Link;
                if (l.IsSameNetwork(ta))
                    return l.isLocal;
            }
            foreach (Link d in downLinks)
            {
                l = d as Link;
                if (l.IsSameNetwork(ta))
                    return l.isLocal;
            }
            return false;
        }

        // Prints network interfaces.
        public void PrintInterfaces()
        {
            Console.WriteLine("=============== available interfaces ===============");
            Console.WriteLine("Priority\t|\tType\t|\tLocal address");
            Console.ForegroundColor = ConsoleColor.Green;
            foreach (Link l in upLinks)
            {
                // Available links are printed with their metric and address. Unavailable ones show
                // only their type.
                Console.Write(l.metric + "\t \t\t");
                if (l is IpLink)
                {
                    Console.WriteLine("IP\t \t" + (l as IpLink).ip.ToString());
                }
                else if (l is SerialLink)
                {
                    Console.WriteLine("serial\t \t" + (l as SerialLink).port);
                }
            }
            Console.ResetColor();
            Console.WriteLine("=============== unavailable interfaces ===============");
            Console.WriteLine("Type\t|\tName");
            Console.ForegroundColor = ConsoleColor.Green;
            foreach (Link l in downLinks)
            {
                if (l is IpLink)
                {
                    Console.WriteLine("IP");
                }
                else if (l is SerialLink)
                {
                    Console.WriteLine("serial");
                }
            }
            Console.ResetColor();
            Console.WriteLine("======================================================");
        }

        // Loads configuration file.
        private void LoadConfiguration(string conf_file)
        {
            // Each start element other than the root "configuration" describes one link. Its
            // element name "local" marks it local, and its type attribute chooses IP or serial.
            // Unknown types are skipped.
            XmlTextReader config = new XmlTextReader(conf_file);
            // A null resolver means external resources referenced by the document are not
            // resolved.
            config.XmlResolver = null;

            try
            {
                while (config.Read())
                {
                    if (config.IsStartElement() && config.LocalName.ToLowerInvariant() != "configuration")
                    {
                        Link l;
                        // A missing type, address or multicast attribute yields null, and calling
                        // ToLowerInvariant on it throws. The catch below then ends loading, and
                        // links added so far are kept.
                        switch (config["type"].ToLowerInvariant())
                        {
                            case "ip":
                                l = new IpLink(
                                        IPAddress.Parse(config["address"]),
                                        65535, // control transport, 65535 is set by default... otherwise will be overwritten when transports are created
                                        config.LocalName.ToLowerInvariant() == "local",
                                        config["multicast"].ToLowerInvariant() == "yes");
                                upLinks.Add(l);
                                break;
                            case "serial":
                                // The options attribute is lowercased and split on commas. It is
                                // null when absent.
                                string[] opts = (config["options"] == null ? null : config["options"].ToLowerInvariant().Split(','));
                                l = new SerialLink(
                                        config["address"],
                                        int.Parse(config["baudRate"]),
                                        65535,
                                        config.LocalName.ToLowerInvariant() == "local",
                                        opts);
                                upLinks.Add(l);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing file or a parse error, is logged as fatal and not
                // rethrown, so construction continues with the links read so far.
                log.Fatal("Error reading " + conf_file, ex);
            }
        }
    }
}
