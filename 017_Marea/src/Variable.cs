/*
 * Tracks which services publish one named variable and which consume it, and sends the messages
 * that changes to those lists call for. publishers[0] is the current source: when it is remote and
 * there are consumers, the node subscribes to it. When it goes, the next entry takes over; with
 * none left, a repeating Discover broadcast starts. Remote publishers and consumers are merged per
 * node. Notify calls remote consumers directly and queues values for local ones. AddConsumer and
 * IsEmpty take the publishers monitor before the consumers one.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Marea
{
    public class Variable : DoubleKeyElement
    {
        protected List<IService> publishers;
        protected List<IService> consumers;

        protected object monitorPublishers;
        protected object monitorConsumers;

        /// <summary>
        /// These fields are static, yet every constructor overwrites them with what GetInstance
        /// returns.
        /// </summary>
        protected static ServiceContainer container;
        protected static Scheduler scheduler;

        /// <summary>
        /// Non-null only while discovery runs. StartDiscovering creates it and StopDiscovering
        /// clears it.
        /// </summary>
        protected Timer discoverTimer;

        /// <summary>
        /// Each local consumer gets the values one at a time, in the order published.
        /// </summary>
        private readonly DispatchQueue dispatchQueue;

        static Variable()
        {
        }

        public Variable()
        {
            container = ServiceContainer.GetInstance();
            scheduler = Scheduler.GetInstance();

            // Prepare publishers and consumers lists
            publishers = new List<IService>();
            consumers = new List<IService>();

            // Prepare locking objects
            monitorConsumers = new object();
            monitorPublishers = new object();

            // Don't start discovering
            discoverTimer = null;
            dispatchQueue = new DispatchQueue(Dispatch);
        }

        public void AddPublisher(IService s)
        {
            lock(monitorPublishers)
            {
                // Any new publisher, remote or local, ends a discovery in progress.
                StopDiscovering();
                if (s is RemotePublisher)
                {
                    //Logic for don't adding multiple publishers on the same node.
                    if (NeedsNewRemotePublisher(s as RemotePublisher))
                    {
                        // Only one remote publisher per control address is kept. A second one from
                        // the same node returns here, without subscribing or announcing.
                        publishers.Add(s);
                    }
                    else return;
                }
                else
                {
                    publishers.Add(s);
                }
            }
            // This runs outside the lock. A remote publisher leads to a Subscribe only when it
            // became the sole, and so current, entry while someone consumes the value. A local
            // publisher is announced with a Publish broadcast carrying the control transport.
            if (s is RemotePublisher)
            {
                if (publishers.Count == 1 && consumers.Count > 0)
                {
                    ((RemotePublisher)s).Subscribe(name, Primitive.Variable);
                }
            }
            else
                container.SendMessage(Transport.Broadcast, new Publish(name, Primitive.Variable, Transport.Control));
        }

        public void RemovePublisher(IService s)
        {
            // If the departing remote publisher has the same control address as the current head,
            // the node unsubscribes from it before removal. Every other case broadcasts Unpublish.
            if (s is RemotePublisher && publishers.Count > 0)
            {
                if (publishers[0] is RemotePublisher)
                {
                    RemotePublisher p = (RemotePublisher)s;
                    RemotePublisher current = (RemotePublisher)(publishers[0]);
                    if (p.control.Equals(current.control))
                    {
                        current.Unsuscribe(name, Primitive.Variable);
                    }
                }
            }
            else
                container.SendMessage(Transport.Broadcast, new Unpublish(name, Primitive.Variable, Transport.Control));

            lock(monitorPublishers)
            {
                if (s is RemotePublisher)
                {
                    RemoveRemotePublisher(s as RemotePublisher);
                }
                else
                {
                    publishers.Remove(s);
                }
                // If we have no publishers left and we still need the
                // variable: start discovering
                if (consumers.Count > 0)
                {
                    if (publishers.Count == 0)
                    {
                        StartDiscovering();
                    }
                    else if (publishers[0] is RemotePublisher)
                        //if already have a current publisher and we're consumers, we subscribe to it.
                        ((RemotePublisher)publishers[0]).Subscribe(name, Primitive.Variable);
                }
            }
        }

        public void AddConsumer(IService s)
        {
            // Locks are taken publishers first, then consumers, the same order IsEmpty uses.
            lock (monitorPublishers)
            {
                lock (monitorConsumers)
                {
                    //Add consumer
                    if (s is RemoteConsumer)
                    {
                        // A remote consumer from a node already listed is merged into the existing
                        // entry and returns here, so no second SubscribeACK is sent.
                        if (NeedsNewRemoteConsumer(s as RemoteConsumer))
                        {
                            RemoteConsumer rc = (RemoteConsumer)s;
                            
                            consumers.Add(s);

                            rc.SubscribeACK(name, Primitive.Variable);
                        }
                        else
                            return; //if there's a remote consumer already in the same node, we don't add it.
                    }
                    else
                    {
                        consumers.Add(s);
                    }

                    //See if we need to subscribe for remote publishers
                    if (consumers.Count == 1 && publishers.Count > 0 && publishers[0] is RemotePublisher)
                    {
                        ((RemotePublisher)publishers[0]).Subscribe(name, Primitive.Variable);
                    }
                    else if (publishers.Count == 0)
                    {
                        StartDiscovering();
                    }
                }
            }
        }

        public void RemoveConsumer(IService s)
        {
            lock(monitorConsumers)
            {
                if (s is RemoteConsumer)
                {
                    RemoveRemoteConsumer(s as RemoteConsumer);
                }
                else
                {
                    consumers.Remove(s);
                }

                // When the last consumer leaves, discovery stops and the node unsubscribes from a
                // remote head publisher, since nothing needs the values any more.
                if(consumers.Count == 0) {
                    StopDiscovering();
                    if (publishers.Count > 0 && publishers[0] is RemotePublisher)
                    {
                        ((RemotePublisher)publishers[0]).Unsuscribe(name, Primitive.Variable);
                    }
                }

            }
        }

        internal void StartDiscovering()
        {
            if (discoverTimer == null)
            {
                // A due time of 0 sends the first Discover at once, then one every 3000 ms. The
                // same Discover object is the state for every tick.
                discoverTimer = new Timer(new TimerCallback(DiscoverRetransmission), new Discover(name, Primitive.Variable), 0, 3000);
            }
        }

        internal void StopDiscovering()
        {
            // Exchange takes the timer out atomically. When two threads stop discovery at once,
            // only one of them gets the timer; the other sees null.
            Timer t = Interlocked.Exchange(ref discoverTimer, null);
            if (t != null)
            {
                // An infinite due time and period stop further ticks.
                t.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        internal void DiscoverRetransmission(object stateObject)
        {
            container.SendMessage(Transport.Broadcast, stateObject);
        }

        public void DiscoverPublisher()
        {
            // Answers a discovery request. If at least one local publisher exists, exactly one
            // Publish is broadcast however many there are; remote publishers are never announced.
            foreach (IService p in publishers)
            {
                //If we are a publisher (not a remote publisher) we announce ourselves
                if (!(p is RemotePublisher))
                {
                    container.SendMessage(Transport.Broadcast, new Publish(name, Primitive.Variable, Transport.Control));
                    return;
                }
            }
        }

        internal void SubscribeACK(TransportAddress data)
        {
            // Stores the data address from an acknowledgement on the current remote publisher. The
            // acknowledgement is ignored when nobody consumes or the head publisher is local.
            if(consumers.Count>0){
                lock(monitorPublishers){
                    if (publishers.Count > 0 && publishers[0] is RemotePublisher)
                    {
                        RemotePublisher rp = (RemotePublisher)publishers[0];
                        rp.data = data;
                    }
                }
            }
        }
        private bool HasLocalPublisher()
        {
            foreach (IService p in publishers)
            {
                // A GatewayPublisher counts as local even when it is also a RemotePublisher.
                if (!(p is RemotePublisher) || (p is GatewayPublisher))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Without a local publisher, only gateway consumers get past the first test. After that, a
        /// consumer whose data address matches an existing entry is folded into it. Example: an
        /// entry has data D and control [c1]; a new consumer with data D and control [c2] makes the
        /// entry [c1, c2] and returns false. Only control[0] of the new consumer is read.
        /// </summary>
        private bool NeedsNewRemoteConsumer(RemoteConsumer new_rc)
        {
            //gateway consumer always goes in, because it needs a separate tcp connection.
            if (!(new_rc is GatewayConsumer) && !HasLocalPublisher()) return false; 

            
            foreach (IService c in consumers)
            {
                if (c is RemoteConsumer)
                {
                    RemoteConsumer rc = (RemoteConsumer)c;
                    if (rc.data.Equals(new_rc.data))//if it's the same node
                    {
                        if (!rc.control.Contains(new_rc.control[0]))
                            rc.control.Add(new_rc.control[0]);
                        return false;
                    }
                }
            }
            return true;
        }       
        
        /// <summary>
        /// Nodes are told apart by control address. The result is false when any listed remote
        /// publisher has an equal control.
        /// </summary>
        private bool NeedsNewRemotePublisher(RemotePublisher rp)
        {
            foreach (IService p in publishers)
            {
                if (p is RemotePublisher)
                {
                    RemotePublisher _rp = (RemotePublisher) p;
                    if (_rp.control.Equals(rp.control)) //it's the same node.
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Reverses the merge: it removes the departing control from the entry with equal data and
        /// drops the entry once its control list is empty. Example: [c1, c2] minus c2 leaves [c1];
        /// minus c1 then removes the entry. A consumer whose data matches no entry changes nothing.
        /// </summary>
        private void RemoveRemoteConsumer(RemoteConsumer new_rc)
        {
            foreach (IService c in consumers)
            {
                if (c is RemoteConsumer)
                {
                    RemoteConsumer rc = (RemoteConsumer)c;
                    if (rc.data.Equals(new_rc.data))//if it's the same node
                    {
                        if (rc.control.Contains(new_rc.control[0]))
                        {
                            rc.control.Remove(new_rc.control[0]);
                            if (rc.control.Count == 0)
                            {
                                consumers.Remove(rc);
                            }
                        }
                        // Returning straight after the change keeps the foreach from moving on
                        // over a list it has just modified.
                        return;
                    }
                }
            }
        }       
        
        private void RemoveRemotePublisher(RemotePublisher new_rp)
        {
            foreach (IService p in publishers)
            {
                if (p is RemotePublisher)
                {
                    RemotePublisher rp = (RemotePublisher)p;
                    if (rp.control.Equals(new_rp.control)) //it's the same node.
                    {
                        // Returning at once likewise stops the enumeration right after the list
                        // changes.
                        publishers.Remove(p);
                        return;
                    }
                }
            }
        }
        public bool IsEmpty()
        {
            lock(monitorPublishers)
            {
                lock(monitorConsumers)
                {
                    // Both locks are held so the two counts are read together.
                    return publishers.Count == 0 && consumers.Count == 0;
                }
            }
        }

        public void Notify(Object o)
        {
            lock (monitorConsumers)
            {
                // Local consumers are queued here instead of being called, so Notify does not wait
                // on them while it holds the consumers lock.
                foreach (IService s in consumers)
                {
                    if (s is RemoteConsumer)
                    {
                        // Remote consumers get only the part after the last '/', so "a/b/c"
                        // becomes "c". A name without '/' stays whole, since LastIndexOf gives -1
                        // and Remove(0, 0) removes nothing.
                        s.VariableChanged(name.Remove(0, name.LastIndexOf('/') + 1), o);
                    }
                    else
                        dispatchQueue.Add(new DispatchIService(s, o));
                }
            }
        }

        protected void Dispatch(Object o)
        {
            DispatchIService dis = (DispatchIService)o;
            // The call is wrapped in the scheduler's thread count. Local consumers receive the
            // full name, unlike remote ones.
            scheduler.IncreaseThreads();
            dis.service.VariableChanged(name, dis.data);
            scheduler.DecreaseThreads();
        }

        public bool ContainsPublisher(IService s)
        {
            lock (monitorPublishers)
                return publishers.Contains(s);
        }

        public bool ContainsConsumer(IService s)
        {
            lock (monitorConsumers)
                return consumers.Contains(s);
        }

        public void ShowVariableInfo()
        {
            Console.WriteLine("Publishers:");
            Console.ForegroundColor = ConsoleColor.Green;
            lock (monitorPublishers)
                foreach (IService i in publishers)
                {
                    ServiceDescription description = i.GetDescription();
                    Console.WriteLine("\t {0}", description.Name);
                }
            Console.ResetColor();

            Console.WriteLine("Consumers:");
            Console.ForegroundColor = ConsoleColor.Red;
            lock (monitorConsumers)
                foreach (IService i in consumers)
                {
                    ServiceDescription description = i.GetDescription();
                    Console.WriteLine("\t {0}", description.Name);
                }
            Console.ResetColor();
        }

        public IService[] GetPublishers()
        {
            // ToArray hands back a copy, but it is taken without the publishers lock, as is
            // GetConsumers.
            return publishers.ToArray();
        }
        public IService[] GetConsumers()
        {
            return consumers.ToArray();
        }
    }
}
