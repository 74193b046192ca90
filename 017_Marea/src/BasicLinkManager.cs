/*
 * Builds the one "default" lane at startup. Transports come from network.xml, or from defaults
 * built on the first local IP, and are added to the lane. The control-capable ones are registered
 * with Transport. The constructor also seeds a multicast address from the last IP control
 * transport, and GetNextMulticast then walks it port by port under a lock. The other ILinkManager
 * members map addresses simply: serial addresses are their own broadcast, all others share
 * Transport.Broadcast, and every address counts as local.
 */
using System;
using System.Collections.Generic;
using log4net;
using System.Xml;
using System.Net;
using System.Net.Sockets;

namespace Marea
{   
    public class BasicLinkManager : ILinkManager
    {
        private static readonly ILog log = LogManager.GetLogger("Marea.Transports");

        /// <summary>
        /// Seed for GetNextMulticast. It stays null when no serial or TCP transport has an IP
        /// address, and then no multicast address is ever handed out. Its endpoint is replaced on
        /// each call but the object itself is not, so it also serves as the lock.
        /// </summary>
        IpTransportAddress lastMulticast = null;

        public BasicLinkManager(IServiceContainer container, LaneManager lanes)
        {
            ILinkManager.instance = this;

            Lane lane = new Lane(container, new Marea.Coder.MareaCoder());
            
            //Add transports to default lane
            ITransport[] transports = LoadNetworkConfiguration(@"network.xml");
            foreach (ITransport transport in transports)
            {
                lane.AddTransport(transport);

                // Only serial and TCP transports are registered as control transports; the UDP
                // broadcast transport from an "ip" entry joins the lane but is skipped here.
                if (transport is SerialTransport || transport is PersistentTCPTransport || transport is TCPTransport)
                {
                    TransportAddress ta = transport.GetTransportAddress();

                    Transport.SetControlTransport(ta);
                    
                    // Get multicast address for this interface. next multicasts are obtained from this one
                    if (ta is IpTransportAddress)
                    {
                        byte[] bytes = ((IpTransportAddress)ta).ipEndPoint.Address.GetAddressBytes();
                        bytes[0] = (byte) 0xE1;
                        lastMulticast = new IpTransportAddress(new IPAddress(bytes), 1024, TransportMode.UDP);
                    }  
                }
            }

            lanes.Add("default", lane);
                   
        }



        #region ILinkManager members

        public override TransportAddress GetBroadcastAddress(TransportAddress ta)
        {
            if (ta is SerialTransportAddress)
                return ta;

            return Transport.Broadcast;            
        }

        public override TransportAddress GetLocalAddress(TransportAddress ta)
        {            
          return ta;
        }
       
        public override TransportAddress GetLocalControlAddress(TransportAddress ta)
        {
            return ta;
        }

        /// <summary>
        /// Advances the shared port by one, or by two when the next port would be
        /// Transport.broadcastPort, so that port is skipped. It returns a fresh copy if that UDP
        /// port is free; otherwise it recurses to try the following port, re-entering the same
        /// lock, which Monitor allows on one thread. Seeded at 1024, the first call tries 1025.
        /// </summary>
        public override TransportAddress GetNextMulticast(TransportAddress ta)
        {
            if (lastMulticast == null)
                return null;
            
            lock (lastMulticast)
            {
                // this is in here already so that it is the first checked next time
                if (lastMulticast.ipEndPoint.Port + 1 == Transport.broadcastPort)
                {
                    lastMulticast.ipEndPoint = new IPEndPoint(lastMulticast.ipEndPoint.Address, lastMulticast.ipEndPoint.Port + 2);
                }
                else
                {
                    lastMulticast.ipEndPoint = new IPEndPoint(lastMulticast.ipEndPoint.Address, lastMulticast.ipEndPoint.Port + 1);
                }

                if (Transport.CheckPortAvailability(lastMulticast, ProtocolType.Udp))
                {
                    // A new object is returned so callers never hold the mutable seed.
                    return new IpTransportAddress(lastMulticast.ipEndPoint.Address, lastMulticast.ipEndPoint.Port, TransportMode.UDP);
                }
                else
                {
                    return GetNextMulticast(ta);
                }
            }
        }

        public override bool IsLocalNetwork(TransportAddress ta)
        {
            return true;
        }

        #endregion        

        #region NetworkConfiguration

        private static ITransport[] LoadNetworkConfiguration(string path)
        {
            XmlTextReader xmlReport;
            List<ITransport> transports = new List<ITransport>();

            try
            {
                xmlReport = new XmlTextReader(path);
                // Stops the reader from resolving external resources, such as DTDs, referenced by
                // the file.
                xmlReport.XmlResolver = null;
                while (xmlReport.Read())
                {
                    if (xmlReport.IsStartElement() && xmlReport.LocalName.ToLowerInvariant() == "local")
                    {             
                        // A "local" element without a type attribute throws here; the catch below
                        // ends parsing but keeps the transports already collected.
                        String values = xmlReport["type"].ToLowerInvariant();
                        switch (values)
                        {
                            case "ip":
                                IPAddress ipAddress = IPAddress.Parse(xmlReport["address"]);
                                transports.Add(new UDPTransport(new IpTransportAddress(Transport.GetBroadcastAddress(ipAddress), Transport.broadcastPort, TransportMode.UDP)));
                                transports.Add(new PersistentTCPTransport(new IpTransportAddress(ipAddress, Transport.controlPort, TransportMode.PersistentTCP)));
                                break;
                            case "serial":
                                if (xmlReport["options"] == null)
                                {
                                    transports.Add(new SerialTransport(new SerialTransportAddress(xmlReport["address"], true), Int32.Parse(xmlReport["baudRate"])));
                                }
                                else
                                {
                                    // Each comma-separated option adds its own transport on the
                                    // same port and baud rate, so "ap04rf,gcs02rf" adds two radio
                                    // links. Options are not trimmed, so a space after a comma
                                    // makes the option unknown, and unknown options are only
                                    // logged.
                                    String[] options = xmlReport["options"].ToLowerInvariant().Split(new char[] { ',' });
                                    foreach (String option in options)
                                    {
                                        switch (option)
                                        {
                                            case "ap04cpu":
                                                transports.Add(new AP04Processor(new SerialTransportAddress(xmlReport["address"], false), Int32.Parse(xmlReport["baudRate"])));
                                                break;
                                            case "ap04rf":
                                            case "gcs02rf":
                                                transports.Add(new AP04_GCS02RadioLink(new SerialTransportAddress(xmlReport["address"], false), Int32.Parse(xmlReport["baudRate"])));
                                                break;
                                            default:
                                                log.Warn("Unkown Serial Transport option ingored: " + option);
                                                break;
                                        }
                                    }
                                }
                                break;
                            default:
                                log.Warn("Ignored unkown interface type at " + path);
                                break;
                        }
                    }
                }
            }
            catch (System.IO.FileNotFoundException)
            {
                /* No need to warn this, the fallback is satisfactory enough and intended */
            }
            catch (Exception e)
            {
                log.Debug("Overriden exception: will load default configuration", e);
            }

            // The fallback runs both when the file is missing and when parsing failed before any
            // transport was added.
            if (transports.Count == 0)
            {
                log.Warn("Could not load network configuration from " + path + " Loading defaults!");
                return LoadNetworkDefaultConfiguration();
            }
            else
                return transports.ToArray();
        }

        private static ITransport[] LoadNetworkDefaultConfiguration()
        {
            // Mirrors an "ip" entry for Transport.localIPs[0]: a UDP broadcast transport plus a
            // persistent TCP transport on the control port.
            ITransport[] transports =
            { 
                new UDPTransport(new IpTransportAddress(Transport.GetBroadcastAddress(Transport.localIPs[0]), Transport.broadcastPort, TransportMode.UDP)),
                new PersistentTCPTransport(new IpTransportAddress(Transport.localIPs[0], Transport.controlPort, TransportMode.PersistentTCP))
            };
            return transports;
        }

        #endregion
    }    
}
