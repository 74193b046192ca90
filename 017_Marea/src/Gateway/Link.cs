/*
 * Abstract base for a gateway network link. Subclasses supply its transports, its control,
 * broadcast and multicast addresses, and a same-network test, while the constructor fixes the
 * link's metric and local flag.
 */
using System;
using log4net;

namespace Marea.Gateway
{
    public abstract class Link
    {
        protected static readonly ILog log = LogManager.GetLogger("Marea.Gateway.Link");
        public UInt16 metric;
        public Boolean isLocal;
        public abstract ITransport[] CreateTransports();
        public abstract Boolean IsSameNetwork(TransportAddress ta);
        public abstract TransportAddress GetNextMulticast();
        public abstract TransportAddress GetBroadcastAddress();
        public abstract TransportAddress GetControlAddress();
        public abstract bool IsAvailable();

        public Link(UInt16 metric, Boolean isLocal)
        {
            this.metric = metric;
            this.isLocal = isLocal;
        }
    }
}
