using System.Collections.Generic;
using log4net;

namespace Marea
{
    /// <summary>
    /// A coder and the transports it sends and receives through. The coder sends through a
    /// TransportMultiplexor, which picks the transport matching each destination.
    /// </summary>
    public class Lane
    {
        private static readonly ILog log = LogManager.GetLogger("Marea.Lane");

        protected ICoder coder;
        protected Dictionary<TransportAddress, ITransport> transports;

        public Lane(IServiceContainer container, ICoder coder)
        {
            this.coder = coder;
            transports = new Dictionary<TransportAddress, ITransport>();
            coder.Start(container, new TransportMultiplexor(transports));
        }

        /// <summary>
        /// Starts the transport unless one with the same address is already in the lane.
        /// </summary>
        public void AddTransport(ITransport t)
        {
            lock (transports)
            {
                if (ContainsTransport(t.GetTransportAddress())) return;
                t.Start(coder);
                transports.Add(t.GetTransportAddress(), t);
            }
        }

        public bool ContainsTransport(TransportAddress ta)
        {
            lock (transports)
                return transports.ContainsKey(ta);
        }

        public void RemoveTransport(TransportAddress ta)
        {
            lock (transports)
            {
                ITransport t;
                if (transports.TryGetValue(ta, out t))
                {
                    transports.Remove(ta);
                    t.Stop();
                }
            }
        }

        public void Send(TransportAddress ta, Message m)
        {
            coder.Send(ta, m);
        }

        public void Stop()
        {
            lock (transports)
            {
                foreach (ITransport t in transports.Values)
                {
                    try { t.Stop(); }
                    catch (System.Exception e) { log.Warn("Error stopping " + t.GetType().Name, e); }
                }
                transports.Clear();
            }
            coder.Stop();
        }
    }

    /// <summary>
    /// The lanes of this node by name; the link managers build the one named "default".
    /// </summary>
    public class LaneManager
    {
        private static LaneManager instance = new LaneManager();
        private Dictionary<string, Lane> lanes = new Dictionary<string, Lane>();

        public static LaneManager GetInstance()
        {
            return instance;
        }

        public void Add(string name, Lane lane)
        {
            lock (lanes) lanes[name] = lane;
        }

        public Lane GetLane(string name)
        {
            lock (lanes)
            {
                Lane l;
                lanes.TryGetValue(name, out l);
                return l;
            }
        }

        public void Send(TransportAddress ta, Message m)
        {
            GetLane("default").Send(ta, m);
        }
    }
}
