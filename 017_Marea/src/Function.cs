/*
 * Routes calls of one named function to whoever publishes it: local services, remote nodes reached
 * through RemotePublisher, or gateways. Invoke prefers a local publisher and otherwise tries
 * remote ones from the end of the list. If the list is empty it first broadcasts Discover messages
 * and polls. Calls in progress are tracked in currentCalls under numbers from lastCall. Return
 * matches incoming replies to those numbers and wakes the waiting caller or relays the result
 * onward. RemoteInvoke serves requests arriving from other nodes: it runs a local publisher or
 * forwards the request to a remote one. The publishers list is guarded by publishersLock, which
 * the methods take and release by hand, sometimes across waits.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using log4net;

namespace Marea
{
    public class Function : DoubleKeyElement
    {
        #region Atributes

        protected List<IService> publishers;
        /// <summary>
        /// Maps a call number to its pending call. Local and remote calls stay here until their
        /// invoker removes them. Forwarded calls are removed by Return once relayed. A non-empty
        /// map keeps IsEmpty false.
        /// </summary>
        private Dictionary<int, Call> currentCalls;
        /// <summary>
        /// Last call number handed out. It is only incremented inside lock(currentCalls), so every
        /// pending entry gets a distinct key.
        /// </summary>
        private int lastCall;
        /// <summary>
        /// Used as a mutex over publishers. It starts signaled, so the first WaitOne passes. It is
        /// not reentrant: code holding it must not call HasLocalPublisher or any other method that
        /// waits on it.
        /// </summary>
        protected AutoResetEvent publishersLock;

        /// <summary>
        /// These statics are shared by every Function and are reassigned from the GetInstance
        /// accessors each time a Function is constructed.
        /// </summary>
        protected static Scheduler scheduler;
        protected static ServiceContainer container;
        protected static ILinkManager links;

        private static readonly ILog log;

        #endregion

        #region Constructor

        public Function()
            : base()
        {
            container = ServiceContainer.GetInstance();
            scheduler = Scheduler.GetInstance();
            links = ILinkManager.GetInstance();

            this.publishersLock = new AutoResetEvent(true);

            publishers = new List<IService>();
            currentCalls = new Dictionary<int, Call>();
        }

        static Function()
        {
            log = LogManager.GetLogger("Marea.Primitive.Invocation");
        }

        #endregion

        #region Publish and Unpublish

        public void AddPublisher(IService s)
        {
            publishersLock.WaitOne();
            if (s is RemotePublisher)
            {
                // A remote publisher is skipped when the list already contains it, so repeated
                // Publish announcements do not duplicate entries.
                if (!publishers.Contains(s))
                {
                    publishers.Add(s);
                }
            }
            else
            {
                // A local publisher is always added and announced on the broadcast address so
                // other nodes can record it as remote.
                publishers.Add(s);
                container.SendMessage(Transport.Broadcast, new Publish(name, Primitive.Invocation, Transport.Control));
            }
            publishersLock.Set();
        }

        public void RemovePublisher(IService s)
        {
            publishersLock.WaitOne();
            if (s is RemotePublisher)
            {
                // Remote publishers are matched by control address, not by reference.
                RemoveRemotePublisher((RemotePublisher)s);
            }
            else
            {
                publishers.Remove(s);
                container.SendMessage(Transport.Broadcast, new Unpublish(name, Primitive.Invocation, Transport.Control));
            }
            publishersLock.Set();
        }

        public bool ContainsPublisher(IService s)
        {
            publishersLock.WaitOne();
            bool b = publishers.Contains(s);
            publishersLock.Set();

            return b;
        }

        #endregion

        #region Invocation

        /// <summary>
        /// Makes an invocation of the function.
        /// </summary>
        /// <param name="parameters">An object with the parameters to send.</param>
        /// <param name="s">The caller.</param>
        /// <returns>The return value from the publisher.</returns>
        public object Invoke(object[] parameters, IService s)
        {
            // The lock stays held until a publisher is chosen. Each path below releases it before
            // the actual call runs.
            publishersLock.WaitOne();
            //Miramos si tenemos editores de la funcion
            if (publishers.Count == 0)
            {
                Discover d = new Discover(name, Primitive.Invocation);
                container.SendMessage(Transport.Broadcast, d);

                // Polls up to seven times at 500 ms with the lock released, so AddPublisher can
                // run. qtries takes the values 1 to 7, so the Discover is resent only at qtries 4:
                // once at the start and once about 2 s in, with the wait ending after about 3.5 s.
                int qtries = 1;
                while (qtries < 8 && publishers.Count == 0)
                {
                    publishersLock.Set();
                    Thread.Sleep(500);
                    //Cada .5s*4=2s preguntaremos
                    if ((qtries & 3) == 0)
                    {
                        container.SendMessage(Transport.Broadcast, d);
                    }
                    qtries++;

                    publishersLock.WaitOne();
                }
            }

            if (publishers.Count == 0)
            {
                publishersLock.Set();
                log.Warn("Tryed to invoke function " + name + " called by " + s.GetDescription().Name + " and could not get any publishers.");
                // The exception is returned as the result, not thrown, the same way exceptions
                // from publishers are passed back to the caller.
                return new TimeoutException("Could not find any publisher for funcion " + this.name + " .");
            }

            //Si el publisher es nuestro
            object returnValue = null;
            bool local = false;

            foreach (IService i in publishers)
            {
                if (!(i is RemotePublisher))
                {
                    //Hacemos la llamada
                    publishersLock.Set();
                    local = true;

                    //Llamamos a la funcion y guardamos la llamada
                    int pos;
                    lock (currentCalls)
                    {
                        // Each call takes the next number, so calls in progress never share a key.
                        pos = ++lastCall;
                        // The local call is registered too, so GetCurrentCalls lists it and
                        // IsEmpty stays false while it runs. Its event is never set.
                        currentCalls.Add(pos, new RemoteCall(new AutoResetEvent(false), s));
                    }
                    
                    try
                    {
                        returnValue = i.FunctionCall(name, parameters);
                    }
                    catch (Exception e)
                    {
                        returnValue = e;
                    }

                    //Una vez la funcion ha acabado eliminamos la llamada
                    lock (currentCalls)
                    {
                        currentCalls.Remove(pos);
                    }

                    break;
                }
            }

            //Si no hay respuesta local, probamos con los remotos
            if (!local)
            {
                // This branch starts with the lock held. Publishers are tried from last to first
                // until one answers with something other than NotImplementedException. A timeout
                // yields null and also stops the loop.
                for (int i = publishers.Count - 1; i > -1; i--)
                {
                    if (publishers[i] is RemotePublisher)
                    {
                        // RemoteCall releases the lock before waiting, and it is taken again for
                        // the list, which other threads may have changed meanwhile.
                        RemotePublisher rp = (RemotePublisher)publishers[i];
                        returnValue = RemoteCall(rp, s, parameters);
                        publishersLock.WaitOne();

                        if (returnValue is NotImplementedException)
                        {
                            publishers.Remove(rp);
                            // The list may have shrunk while the lock was free, so i is clamped.
                            // Example: with three publishers, removing the one at i=2 leaves Count
                            // 2, i stays 2, and the loop's i-- then tries index 1.
                            i = Math.Min(i, publishers.Count);
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                publishersLock.Set();
            }

            return returnValue;
        }

        /// <summary>
        /// The caller must hold publishersLock; this method releases it and returns without it.
        /// </summary>
        private object RemoteCall(RemotePublisher rp, IService caller, object[] parameters)
        {
            int pos;
            object r;

            //Hacemos la llamada
            lock (currentCalls)
            {
                // Each call takes the next number, so calls in progress never share a key and the
                // reply's idnum matches this wait slot.
                pos = ++lastCall;
                // The request is sent while currentCalls is locked. A reply handled by Return
                // therefore waits until the entry below exists and cannot be lost.
                rp.Call(name, parameters, pos);
                currentCalls.Add(pos, new RemoteCall(new AutoResetEvent(false), caller));
            }

            publishersLock.Set();

            ((RemoteCall)currentCalls[pos]).sem.WaitOne(5000, false);

            // If no reply came within 5000 ms, returnValue is still null and that is returned. A
            // reply arriving later finds no entry and Return ignores it.
            lock (currentCalls)
            {
                r = ((RemoteCall)currentCalls[pos]).returnValue;
                currentCalls.Remove(pos);
            }

            return r;
        }

        /// <summary>
        /// Serves a request from another node. idnum is the requester's own call number and is
        /// echoed back so its Return can match it.
        /// </summary>
        public void RemoteInvoke(int idnum, object[] parameters, TransportAddress reply)
        {
            publishersLock.WaitOne();
            if (publishers.Count == 0)
            {
                log.Warn("The function " + name + " has been tried to invoke by remote request, but doesn't have any publishers");
                // A reply on the local network goes to Transport.Control. Otherwise the error
                // carries the local control address the link manager gives for reply.
                if (links.IsLocalNetwork(reply))
                    container.SendMessage(reply, new DialogueError(name, Primitive.Invocation, Transport.Control));
                else
                    container.SendMessage(reply, new DialogueError(name, Primitive.Invocation, links.GetLocalControlAddress(reply)));
            }
            else
            {
                foreach (IService i in publishers)
                {
                    if (!(i is RemotePublisher))
                    {
                        object o;

                        // The scheduler counts this thread as busy while the local function runs.
                        // The lock stays held, so other uses of this function wait.
                        scheduler.IncreaseThreads();

                        try
                        {
                            o = i.FunctionCall(name, parameters);
                        }
                        catch (Exception e)
                        {
                            o = e;
                        }

                        // Results for addresses outside the local network are wrapped in a
                        // GatewayMessage.
                        if (links.IsLocalNetwork(reply))
                            container.SendMessage(reply, new ReturnFunction(name, idnum, o));
                        else
                            container.SendMessage(reply, new GatewayMessage(new ReturnFunction(name, idnum, o)));

                        scheduler.DecreaseThreads();
                        publishersLock.Set();
                        return;
                    }
                }

                // With only remote publishers, the request goes to the first one under a fresh
                // local number. ForwardedCall keeps the original idnum and reply address for
                // relaying the answer.
                lock (currentCalls)
                {
                    int pos = ++lastCall;
                    currentCalls.Add(pos, new ForwardedCall(name, idnum, reply));
                    ((RemotePublisher)publishers[0]).Call(name, parameters, pos);
                }
            }
            publishersLock.Set();
        }

        #endregion

        #region Return

        public void Return(int idnum, object value)
        {
            lock (currentCalls)
            {
                if (currentCalls.ContainsKey(idnum))
                {
                    currentCalls[idnum].Notify(value);
                    // Only forwarded entries are removed here. RemoteCall entries stay until the
                    // waiting thread reads returnValue and removes them itself.
                    if (currentCalls[idnum] is ForwardedCall)
                        currentCalls.Remove(idnum);
                }
            }
        }

        #endregion

        #region DiscoverPublisher

        /// <summary>
        /// Answers a discovery by announcing Publish only when this node has a local or gateway
        /// publisher. This method is called without the lock, because HasLocalPublisher takes it.
        /// </summary>
        public void DiscoverPublisher()
        {
            if (HasLocalPublisher())
            {
                container.SendMessage(Transport.Broadcast, new Publish(name, Primitive.Invocation, Transport.Control));
            }
        }

        #endregion

        #region Management

        /// <summary>
        /// Checks if the service contained on the primitive is local.
        /// </summary>
        /// <returns>True if it has a local publisher or a gateway publisher.</returns>
        private bool HasLocalPublisher()
        {
            publishersLock.WaitOne();
            foreach (IService o in publishers)
            {
                if (!(o is RemotePublisher) || (o is GatewayPublisher))
                {
                    publishersLock.Set();
                    return true;
                }
            }
            publishersLock.Set();
            return false;
        }

        private void RemoveRemotePublisher(RemotePublisher new_rp)
        {
            foreach (IService o in publishers)
            {
                if (o is RemotePublisher)
                {
                    RemotePublisher rp = (RemotePublisher)o;
                    if (rp.control.Equals(new_rp.control))
                    {
                        // The method returns right after removing, so the foreach does not
                        // continue over a list that has just changed.
                        publishers.Remove(o);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Devuelve si el primitivo esta vacio, si no hay productores ni llamadas en curso.
        /// </summary>
        /// <returns>Devuelve si el primitivo esta vacio.</returns>
        internal bool IsEmpty()
        {
            // Empty means no publishers and no call in progress.
            if (publishers.Count == 0 && currentCalls.Count == 0)
            {
                return true;
            }
            return false;
        }

        public void ShowFunctionInfo()
        {
            Console.WriteLine("Publishers:");
            Console.ForegroundColor = ConsoleColor.Green;
            lock (publishers)
            {
                foreach (IService i in publishers)
                {
                    Console.WriteLine("\t " + i.GetDescription().Name + " -> " + name);
                }
            }
            Console.ResetColor();
            Console.WriteLine("Current calls:");
            Console.ForegroundColor = ConsoleColor.Red;
            lock (currentCalls)
            {
                foreach (KeyValuePair<int, Call> pair in currentCalls)
                {
                    Console.WriteLine("\t id: " + pair.Key + "\tby: " + pair.Value.caller);
                }
            }
            Console.ResetColor();
        }

        /// <summary>
        /// Returns the function description.
        /// </summary>
        /// <returns>The description.</returns>
        public FunctionDescription GetDescription()
        {
            lock (publishers)
            {
                // Keeps the text after the last '/'; for example, "a/b/Sum" gives "Sum". With no
                // publishers, publishers[0] throws.
                string s = name.Remove(0, name.LastIndexOf('/') + 1);

                for (int i = 0; i < publishers[0].GetDescription().Functions.Length; i++)
                {
                    if (publishers[0].GetDescription().Functions[i].Name == s)
                    {
                        return publishers[0].GetDescription().Functions[i];
                    }
                }
            }
            throw new Exception("function not found");
        }

        public string[] GetCurrentCalls()
        {
            Call[] calls = new Call[currentCalls.Count];
            string[] result = new string[currentCalls.Count];

            currentCalls.Values.CopyTo(calls,0);

            for (int i = 0; i < calls.Length; i++)
            {
                result[i] = calls[i].caller;
            }

            return result;
        }

        #endregion
    }

    /// <summary>
    /// A pending entry in currentCalls. caller is the text shown by ShowFunctionInfo and
    /// GetCurrentCalls. Notify receives the result from Return.
    /// </summary>
    class Call
    {
        public string caller;

        public virtual void Notify(object value)
        { }
    }

    /// <summary>
    /// Holds a result for a thread blocked in Function.RemoteCall. Notify stores the value before
    /// setting sem, so the woken thread reads it.
    /// </summary>
    class RemoteCall : Call
    {
        public AutoResetEvent sem;
        public object returnValue;

        public RemoteCall(AutoResetEvent s, IService caller)
        {
            sem = s;
            this.caller = caller.GetDescription().Name;
        }

        public override void  Notify(object value)
        {
            returnValue = value;
            sem.Set();
        }
    }

    /// <summary>
    /// Stands for a call made on behalf of another node. Notify sends the result back to that node
    /// under its original call number, wrapped in a GatewayMessage when the address is outside the
    /// local network.
    /// </summary>
    class ForwardedCall : Call
    {
        protected static IServiceContainer container;
        protected int numid;
        protected TransportAddress reply;
        protected string fname;

        static ForwardedCall()
        {
            container = ServiceContainer.GetInstance();
        }

        public ForwardedCall(string fname, int numid, TransportAddress reply)
        {
            this.fname = fname;
            this.numid = numid;
            this.reply = reply;
            this.caller = "Forwarded from " + reply.ToString();
        }

        public override void Notify(object value)
        {
            ReturnFunction rf = new ReturnFunction(fname, numid, value);
            if (ILinkManager.GetInstance().IsLocalNetwork(reply))
                container.SendMessage(reply, rf);
            else
                container.SendMessage(reply, new GatewayMessage(rf));
        }
    }
}
