/*
 * Carries notifications to local consumers on the scheduler's threads. DispatchQueue keeps one
 * queue per consumer and runs at most one Drain task per consumer at a time, so that consumer's
 * items are dispatched in order. The two small classes bundle the arguments for such a dispatch.
 */
using System.Collections.Generic;
using System.Threading;

namespace Marea
{
    internal sealed class DispatchIService
    {
        public IService service;
        public object data;

        public DispatchIService(IService service, object data)
        {
            this.service = service;
            this.data = data;
        }
    }

    internal sealed class DispatchCoder
    {
        public ICoder coder;
        public byte[] buffer;
        public int received;

        /// <summary>
        /// Carries a receive buffer to a coder, together with the count of valid bytes at its
        /// start.
        /// </summary>
        public DispatchCoder(ICoder coder, byte[] buffer, int received)
        {
            this.coder = coder;
            this.buffer = buffer;
            this.received = received;
        }
    }

    /// <summary>
    /// The notifications of one event or variable to its local consumers: each consumer gets them one
    /// at a time, in the order they were added, on the scheduler's threads.
    /// </summary>
    internal sealed class DispatchQueue
    {
        private readonly Dictionary<IService, Queue<DispatchIService>> pending = new Dictionary<IService, Queue<DispatchIService>>();
        private readonly WaitCallback dispatch;

        public DispatchQueue(WaitCallback dispatch)
        {
            this.dispatch = dispatch;
        }

        public void Add(DispatchIService d)
        {
            lock (pending)
            {
                Queue<DispatchIService> q;
                // A present entry means a Drain task for this consumer has not yet removed it and
                // will reach the new item.
                if (pending.TryGetValue(d.service, out q))
                {
                    // The consumer's task is still running and takes it in turn.
                    q.Enqueue(d);
                    return;
                }
                q = new Queue<DispatchIService>();
                q.Enqueue(d);
                pending.Add(d.service, q);
            }
            // The task is scheduled outside the lock. The entry is already in place, so a
            // concurrent Add only enqueues and cannot schedule a second task.
            Scheduler.GetInstance().AddTask(Drain, d.service);
        }

        private void Drain(object service)
        {
            while (true)
            {
                DispatchIService d;
                lock (pending)
                {
                    Queue<DispatchIService> q = pending[(IService)service];
                    if (q.Count == 0)
                    {
                        // The empty queue is removed under the same lock that Add uses, so an Add
                        // arriving afterwards starts a new task and no item is left behind.
                        pending.Remove((IService)service);
                        return;
                    }
                    d = q.Dequeue();
                }
                // The call runs outside the lock, so a slow consumer does not block Add or other
                // consumers.
                dispatch(d);
            }
        }
    }
}
