/*
 * Routes outgoing data to whichever registered transport serves the destination, chosen by
 * transport mode and network. It has no transport of its own, so Start and Stop do nothing and
 * GetTransportAddress returns null.
 */
using System.Collections.Generic;
using System.Net.Sockets;
using log4net;
using System;

namespace Marea
{
    class TransportMultiplexor : ITransport
    {
        private static readonly ILog log = LogManager.GetLogger("Marea.Transport");

        Dictionary<TransportAddress, ITransport> transports;

        public TransportMultiplexor(Dictionary<TransportAddress, ITransport> transports)
        {
            this.transports = transports;
        }

        public void Send(TransportAddress ta, byte[] data)
        {

            // Locks the dictionary it was handed, so other code that locks the same instance is
            // excluded while a send runs.
            lock (transports)
            {
                foreach (KeyValuePair<TransportAddress, ITransport> it in transports)
                {
                    // The first match in the dictionary's enumeration order wins, and the method
                    // returns after that one send.
                    if (it.Key.transportMode == ta.transportMode && it.Key.IsSameNetwork(ta))
                    {
                        it.Value.Send(ta, data);
                        return;
                    }
                }

                // With no match, a broadcast is only logged and dropped. Any other address throws
                // TransportSendException carrying the address and the data.
                if (Transport.Broadcast.Equals(ta))
                {
                    log.Debug("Not sending broadcast message to local network: link is down");
                }
                else
                    throw new TransportSendException("No Transport available for the given Transport Address", ta, data, new System.ArgumentException());
            }
        }

        public void Start(ICoder coder)
        {
        }

        public void Stop()
        {
        
        }

        public TransportAddress GetTransportAddress()
        {
            return null;
        }
      

    }
}
