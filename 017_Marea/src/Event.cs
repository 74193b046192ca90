using System;
using System.Collections.Generic;
using System.Threading;

namespace Marea
{
    /// <summary>
    /// A named event primitive. Consumers are fed by the first publisher; remote publishers are
    /// subscribed to only while local consumers exist, and discovery runs while there are consumers
    /// but no publisher.
    /// </summary>
    public class Event : DoubleKeyElement
    {
        #region Fields

        /// <summary>
        /// Lista de publicadores del evento.
        /// </summary>
        protected List<IService> publishers;

        /// <summary>
        /// Lista de suscriptores del evento.
        /// </summary>
        protected List<IService> consumers;

        protected object monitorPublishers;

        protected object monitorConsumers;

        protected static ServiceContainer container;

        protected static Scheduler scheduler;

        /// <summary>
        /// Timer for discovering publishers while there are none.
        /// </summary>
        protected Timer discoverTimer;

        private readonly DispatchQueue dispatchQueue;

        #endregion

        #region Constructores

        static Event()
        {
        }

        /// <summary>
        /// Constructor de un evento con los parámetros por defecto.
        /// </summary>
        public Event()
            : base()
        {
            container = ServiceContainer.GetInstance();
            scheduler = Scheduler.GetInstance();

            publishers = new List<IService>();
            consumers = new List<IService>();

            monitorConsumers = new object();
            monitorPublishers = new object();

            discoverTimer = null;
            dispatchQueue = new DispatchQueue(Dispatch);
        }

        #endregion

        #region Funciones

        #region Funciones para gestion de publicadores

        public void AddPublisher(IService s)
        {
            lock (monitorPublishers)
            {
                // Any new publisher ends discovery, even when it turns out to be a duplicate and
                // is not added.
                StopDiscovering();

                if (s is RemotePublisher)
                {
                    if (NeedsNewRemotePublisher((RemotePublisher)s))
                    {
                        publishers.Add(s);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    publishers.Add(s);
                }
            }

            if (s is RemotePublisher)
            {
                // Subscribes only when this publisher is the first and there are consumers, so
                // that at most one remote subscription is open.
                if (publishers.Count == 1 && consumers.Count > 0)
                {
                    ((RemotePublisher)s).Subscribe(name, Primitive.Event);
                }
            }
            else
            {
                container.SendMessage(Transport.Broadcast, new Publish(name, Primitive.Event, Transport.Control));
            }
        }

        public void RemovePublisher(IService s)
        {
            // Only the publisher at index 0 holds the subscription, so the unsubscribe is sent
            // only when the removed publisher is that one.
            if (s is RemotePublisher && publishers.Count > 0)
            {
                if (publishers[0] is RemotePublisher)
                {
                    RemotePublisher rp = (RemotePublisher)s, rp2 = (RemotePublisher)publishers[0];
                    if (rp.control.Equals(rp2.control))
                    {
                        rp2.Unsuscribe(name, Primitive.Event);
                    }
                }
            }
            else
            {
                container.SendMessage(Transport.Broadcast, new Unpublish(name, Primitive.Event, Transport.Control));
            }

            lock (monitorPublishers)
            {
                if (s is RemotePublisher)
                {
                    RemoveRemotePublisher((RemotePublisher)s);
                }
                else
                {
                    publishers.Remove(s);
                }
                // After a removal, consumers that are still waiting trigger either a
                // re-subscription to the new first publisher or a new discovery.
                if (consumers.Count > 0)
                {
                    if (publishers.Count == 0)
                        StartDiscovering();
                    else if (publishers[0] is RemotePublisher)
                        ((RemotePublisher)publishers[0]).Subscribe(name, Primitive.Event);
                }
            }
        }

        #endregion

        #region Funciones para gestion de suscriptores
        /// <summary>
        /// Add a new consumer to the subscribers list. If any subscriber was in it, the publishers are informed of it.
        /// </summary>
        /// <param name="s">IService to add to subscribers list</param>
        public void AddConsumer(IService s)
        {
            RemoteConsumer rc;

            // Takes the publisher lock, then the consumer lock; IsEmpty uses the same order, so
            // the two cannot deadlock each other.
            lock (monitorPublishers)
            {
                lock (monitorConsumers)
                {
                    if (s is RemoteConsumer)
                    {
                        if (NeedsNewRemoteConsumer((RemoteConsumer)s))
                        {
                            rc = (RemoteConsumer)s;

                            consumers.Add(s);
                            rc.SubscribeACK(name, Primitive.Event);
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        consumers.Add(s);
                    }

                    // Subscribes only for the first consumer; later consumers share the existing
                    // subscription.
                    if (consumers.Count == 1 && publishers.Count > 0 && publishers[0] is RemotePublisher)
                        ((RemotePublisher)publishers[0]).Subscribe(name, Primitive.Event);
                    else if (publishers.Count == 0)
                    {
                        StartDiscovering();
                    }
                }
            }
        }

        /// <summary>
        /// Remove a consumer from the subscribers list. If it was the last subscriber, it informs the publishers.
        /// </summary>
        /// <param name="s">IService to remove from subscribers list</param>
        public void RemoveConsumer(IService s)
        {
            lock (monitorConsumers)
            {
                if (s is RemoteConsumer)
                {
                    RemoveRemoteConsumer((RemoteConsumer)s);
                }
                else
                {
                    consumers.Remove(s);
                }

                if (consumers.Count == 0)
                {
                    // With no consumers left, discovery stops and the remote subscription is
                    // released.
                    StopDiscovering();
                    if (publishers.Count > 0 && publishers[0] is RemotePublisher)
                        ((RemotePublisher)publishers[0]).Unsuscribe(name, Primitive.Event);
                }
            }
        }

        #endregion

        #region Discovering

        internal void StartDiscovering()
        {
            if (discoverTimer == null)
            {
                // Fires at once, then every 3 s, broadcasting the same Discover message until
                // StopDiscovering is called.
                discoverTimer = new Timer(new TimerCallback(DiscoverRetransmission), new Discover(name, Primitive.Event), 0, 3000);
            }
        }

        internal void StopDiscovering()
        {
            Timer t = Interlocked.Exchange(ref discoverTimer, null);
            if (t != null)
            {
                // An infinite due time and period stop further callbacks; a callback already
                // running can still finish.
                t.Change(-1, -1);
            }
        }

        internal void DiscoverRetransmission(object stateObject)
        {
            container.SendMessage(Transport.Broadcast, stateObject);
        }

        #endregion

        #region DiscoverPublisher
        public void DiscoverPublisher()
        {
            foreach (IService i in publishers)
            {
                if (!(i is RemotePublisher))
                {
                    container.SendMessage(Transport.Broadcast, new Publish(name, Primitive.Event, Transport.Control));
                    return;
                }
            }
        }

        #endregion

        #region SubscribeACK
        internal void SubscribeACK(TransportAddress data)
        {
            RemotePublisher i;
            // The data address is updated only while consumers exist, and only when the first
            // publisher is remote.
            if (consumers.Count > 0)
            {
                lock (monitorPublishers)
                {
                    if (publishers.Count > 0 && publishers[0] is RemotePublisher)
                    {
                        i = (RemotePublisher)publishers[0];
                        i.data = data;
                    }
                }
            }
        }

        #endregion

        #region Funciones para gestionar las suscripciones de cara a los gateway.
        /// <summary>
        /// Checks if the service contained in the primitive is local.
        /// </summary>
        /// <returns>It returns true if there is a local publisher or a gateway publisher.</returns>
        private bool HasLocalPublisher()
        {
            foreach (IService o in publishers)
            {
                if (!(o is RemotePublisher) || (o is GatewayPublisher))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Chequea si hay que añadir un nuevo suscriptor remoto. Si el suscriptor no es un gateway y no hay productores locales, no se añade.
        /// Si el suscriptor ya está en nuestra lista, añadimos su nueva dirección de control a su descripción y no se añade.
        /// </summary>
        /// <param name="new_rc">La descripción del suscriptor</param>
        /// <returns>True si hay que añadir el suscriptor; false en otro caso.</returns>
        private bool NeedsNewRemoteConsumer(RemoteConsumer new_rc)
        {
            //Si no es un gateway y no tenemos productores locales, no habrá que comunicar nada
            if (! (new_rc is GatewayConsumer) && !HasLocalPublisher())
            {
                return false;
            }

            RemoteConsumer rc;
            foreach (IService o in consumers)
            {
                if (o is RemoteConsumer)
                {
                    rc = (RemoteConsumer)o;
                    // Remote consumers are matched by data address; only the first control address
                    // of the new entry is merged in.
                    if (rc.data.Equals(new_rc.data))
                    {
                        if (!rc.control.Contains(new_rc.control[0]))
                        {
                            rc.control.Add(new_rc.control[0]);
                        }
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Chequea si nuestro proveedor es nuevo, es decir, si no hay ya en la lista de publicadores uno remoto con la misma dirección de control.
        /// </summary>
        /// <param name="rp">La descripción del publicador</param>
        /// <returns>True si hay que añadir el publicador; false en otro caso.</returns>
        private bool NeedsNewRemotePublisher(RemotePublisher rp)
        {
            RemotePublisher rc;
            foreach (IService o in publishers)
            {
                if (o is RemotePublisher)
                {
                    rc = (RemotePublisher)o;
                    if (rc.control.Equals(rp.control))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private void RemoveRemoteConsumer(RemoteConsumer new_rc)
        {
            RemoteConsumer rc;
            foreach (IService o in consumers)
            {
                if (o is RemoteConsumer)
                {
                    rc = (RemoteConsumer)o;
                    if (rc.data.Equals(new_rc.data))
                    {
                        if (rc.control.Contains(new_rc.control[0]))
                        {
                            rc.control.Remove(new_rc.control[0]);
                            // The consumer stays in the list until its last control address has
                            // been removed.
                            if (rc.control.Count == 0)
                            {
                                consumers.Remove(rc);
                            }
                        }
                        return;
                    }
                }
            }
            return;
        }

        private void RemoveRemotePublisher(RemotePublisher new_rp)
        {
            RemotePublisher rp;
            foreach (IService o in publishers)
            {
                if (o is RemotePublisher)
                {
                    rp = (RemotePublisher)o;
                    if(rp.control.Equals(new_rp.control))
                    {
                        publishers.Remove(o);
                        return;
                    }
                }
            }
        }

        #endregion

        public bool IsEmpty()
        {
            lock (monitorPublishers)
            {
                lock (monitorConsumers)
                {
                    return (publishers.Count == 0 && consumers.Count == 0);
                }
            }
        }

        /// <summary>
        /// Sends an event to all event consumers. Remote consumers are called directly, local ones through the scheduler.
        /// </summary>
        /// <param name="o">Event data, must have been serialized</param>
        public void Notify(Object o)
        {
            lock (monitorConsumers)
            {
                foreach (IService i in consumers)
                {
                    if (i is RemoteConsumer)
                    {
                        // Remote consumers receive the name without its path prefix, while local
                        // dispatch below uses the full name.
                        i.EventFired(name.Remove(0, name.LastIndexOf('/') + 1), o);
                    }
                    else
                    {
                        // Local consumers are notified on scheduler threads, so a slow handler
                        // does not hold monitorConsumers; each one in the order fired.
                        dispatchQueue.Add(new DispatchIService(i, o));
                    }
                }
            }
        }

        protected void Dispatch(Object o)
        {
            DispatchIService di = (DispatchIService)o;

            scheduler.IncreaseThreads();

            //Con esto gestionamos que el evento llame a las funciones en el hilo creado para ello.
            di.service.EventFired(name, di.data);

            scheduler.DecreaseThreads();
        }

        public bool ContainsPublisher(IService s)
        {
            lock (monitorPublishers)
            {
                return publishers.Contains(s);
            }
        }

        public bool ContainsConsumer(IService s)
        {
            lock (monitorConsumers)
            {
                return consumers.Contains(s);
            }
        }

        public void ShowEventInfo()
        {
            Console.WriteLine("Publishers:");
            Console.ForegroundColor = ConsoleColor.Green;
            lock (monitorPublishers)
            {
                foreach (IService o in publishers)
                {
                    IService i = (IService)o;
                    Console.WriteLine("\t {0}", i.GetDescription().Name);
                }
            }
            Console.ResetColor();
            Console.WriteLine("Consumers:");
            Console.ForegroundColor = ConsoleColor.Red;
            lock (monitorConsumers)
            {
                foreach (IService o in consumers)
                {
                    IService i = (IService)o;
                    Console.WriteLine("\t {0}", i.GetDescription().Name);
                }
            }
            Console.ResetColor();
        }

        public IService[] GetPublishers()
        {
            return publishers.ToArray();
        }

        public IService[] GetConsumers()
        {
            return consumers.ToArray();
        }

        #endregion
    }
}
