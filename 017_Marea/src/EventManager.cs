/*
 * Registers named events under both their name and a numeric id. An Event is created the first
 * time any service publishes or consumes that name, and it is dropped once it reports itself
 * empty. Publishers and consumers are added and removed per service, and RemoveService detaches
 * one service from every event in a single pass. Changes to the tables run under a lock on the
 * manager. DiscoverPublisherForEvent for a single name and SubscribeACKPublisherForEvent read the
 * name table without that lock. The base dictionary's plain Add and Remove are hidden by versions
 * that throw, so entries change only through the publisher and consumer methods.
 */
using System;
using System.Collections.Generic;

namespace Marea
{
    public class EventManager : DoubleKeyDictionary<Event>
    {
        /// <summary>
        /// Ids start at 0 and rise by one for each created event. The id of a removed event is not
        /// handed out again.
        /// </summary>
        int nextId = 0;

        int GetNewId()
        {
            return nextId++;
        }

        /// <summary>
        /// These are declared with new, not override. A call made through a
        /// DoubleKeyDictionary&lt;Event&gt; reference still reaches the base method; only calls
        /// typed as EventManager throw.
        /// </summary>
        public new void Add(string name, int id, Event t)
        {
            throw new NotSupportedException("Use Add(String name,IService service) instead!");
        }

        public new void Remove(int id)
        {
            throw new NotSupportedException("Use Remove(String name,IService service) instead!");
        }

        public new void Remove(string name)
        {
            throw new NotSupportedException("Use Remove(String name,IService service) instead!");
        }

        public Event AddNewPublisherForEvent(string name, IService s)
        {
            if (name == null) { throw new ArgumentNullException("name"); }

            Event evt;
            lock (this)
            {
                // Lookup and creation happen inside one lock, so two services adding the same name
                // at once share one Event and one id. The id and both table entries are set before
                // the publisher is added.
                if (!names.TryGetValue(name, out evt))
                {
                    //create event
                    evt = new Event();
                    evt.id = GetNewId();
                    evt.name = name;

                    ids.Add(evt.id, evt);
                    names.Add(name, evt);
                }
                evt.AddPublisher(s);
                return evt;

            }
        }

        public void RemovePublisherForEvent(string name, IService s)
        {
            Event evt;
            lock (this)
            {
                // An unknown name is reported as an error instead of being ignored.
                if (!names.TryGetValue(name, out evt))
                {
                    throw new ArgumentException("Event '" + name + "' unknown");
                }

                evt.RemovePublisher(s);

                // The event leaves both tables only when it has neither publishers nor consumers.
                // Removing the last publisher keeps the event while consumers remain.
                if (evt.IsEmpty())
                {
                    ids.Remove(evt.id);
                    names.Remove(name);
                }
            }
        }

        public Event AddNewConsumerForEvent(string name, IService s)
        {
            if (name == null) { throw new ArgumentNullException("name"); }

            Event evt;
            lock (this)
            {
                if (!names.TryGetValue(name, out evt))
                {
                    //create event
                    evt = new Event();
                    evt.id = GetNewId();
                    evt.name = name;

                    ids.Add(evt.id, evt);
                    names.Add(name, evt);
                }
                evt.AddConsumer(s);
                return evt;

            }
        }

        public void RemoveConsumerForEvent(string name, IService s)
        {
            Event evt;
            lock (this)
            {
                if (!names.TryGetValue(name, out evt))
                {
                    throw new ArgumentException("Event '" + name + "' unknown");
                }

                evt.RemoveConsumer(s);

                if (evt.IsEmpty())
                {
                    ids.Remove(evt.id);
                    names.Remove(name);
                }
            }
        }

        public void RemoveService(IService s)
        {
            lock (this)
            {
                // The values are copied first because empty events are removed from names inside
                // the loop, which would otherwise change the collection being enumerated.
                List<Event> values = new List<Event>(names.Values);

                foreach (var evt in values)
                {
                    // Each role is checked before removal, so a service that only consumes an
                    // event is never passed to RemovePublisher.
                    if (evt.ContainsConsumer(s))
                    {
                        evt.RemoveConsumer(s);
                    }

                    if (evt.ContainsPublisher(s))
                    {
                        evt.RemovePublisher(s);
                    }
                    
                    if (evt.IsEmpty())
                    {
                        ids.Remove(evt.id);
                        names.Remove(evt.name);
                    }
                }
            }
        }

        public void DiscoverPublisherForEvent(string name)
        {
            // "*" asks every known event to announce itself. The snapshot is taken under the lock,
            // but DiscoverPublisher runs after the lock is released.
            if (name == "*")
            {
                List<Event> values;
                lock (this)
                {
                    values = new List<Event>(names.Values);
                }
                foreach (var evt in values)
                {
                    evt.DiscoverPublisher();
                }
                return;
            }
            else
            {
                // A single name is looked up without the manager lock, and the name must already
                // be registered.
                Event evt = names[name];
                evt.DiscoverPublisher();
            }
        }

        public void SubscribeACKPublisherForEvent(string name, TransportAddress data)
        {
            // The same unlocked lookup is used here; the name has to be known already.
            Event evt = names[name];
            evt.SubscribeACK(data);
        }

        public void ShowEventsInfo()
        {
            lock (this)
            {
                // The listing is printed while the lock is held, so the table cannot change
                // partway through.
                if (names.Count == 0)
                {
                    Console.WriteLine("------------------------------------------------------");
                    Console.WriteLine("No events known");
                }
                else
                    foreach (var evt in names.Values)
                    {
                        Console.WriteLine("------------------------------------------------------");
                        Console.WriteLine("{0} [{1}]", evt.name, evt.id);
                        evt.ShowEventInfo();
                    }
            }
        }
    }
}
