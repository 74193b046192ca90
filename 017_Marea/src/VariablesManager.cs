/*
 * Maps variable names and numeric ids to Variable objects. A Variable is created when a service
 * first publishes or consumes a name, and dropped once neither publishers nor consumers remain.
 * Table changes run under a lock on the manager, and each one delegates to the Variable, which
 * sends the network messages. RemoveService strips one service from every variable, and
 * DiscoverPublisherForVariable answers discovery for one name or for "*".
 * SubscribeACKPublisherForVariable passes an acknowledged data address on to the variable. The
 * base Add and Remove are hidden by versions that throw.
 */
using System;
using System.Collections.Generic;

namespace Marea
{
    public class VariablesManager : DoubleKeyDictionary<Variable>
    {
        /// <summary>
        /// Ids start at 0, rise by one per created variable and are not reused after removal. The
        /// counter only advances under the manager lock.
        /// </summary>
        int nextId = 0;

        int GetNewId()
        {
            return nextId++;
        }

        /// <summary>
        /// Hiding with new affects only calls typed as VariablesManager. Through a
        /// DoubleKeyDictionary&lt;Variable&gt; reference, the base methods still run.
        /// </summary>
        public new void Add(string name, int id, Variable t)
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

        public Variable AddNewPublisherForVariable(string name, IService s)
        {
            if (name == null) { throw new ArgumentNullException("name"); }

            Variable var;
            lock (this)
            {
                // Lookup and creation share one lock, so concurrent first uses of a name end up
                // with the same Variable and id.
                if (!names.TryGetValue(name, out var))
                {
                    //create variable
                    var = new Variable();
	                var.id = GetNewId();
	                var.name = name;

                    ids.Add(var.id, var);
	                names.Add(name, var);

                }
                // The publisher is added while the manager lock is still held, so any Publish or
                // Subscribe that AddPublisher sends also goes out under it.
                var.AddPublisher(s);
	            return var;
	        }
        }

        /// <summary>
        /// An unknown name throws ArgumentException.
        /// </summary>
        public void RemovePublisherForVariable(string name, IService s)
        {
            Variable var;
            lock (this)
            {
                if (!names.TryGetValue(name, out var))
                {
                    throw new ArgumentException("Variable '" + name + "' unknown");
                }

                var.RemovePublisher(s);

                // A variable with consumers left survives the loss of its publishers. Only an
                // empty one leaves both tables, and a later add under that name gets a new id.
                if (var.IsEmpty())
                {
                    ids.Remove(var.id);
                    names.Remove(name);
                }
            }
        }

        public Variable AddNewConsumerForVariable(string name, IService s)
        {
            if (name == null) { throw new ArgumentNullException("name"); }

            Variable var;
            lock (this)
            {
                if (!names.TryGetValue(name, out var))
                {
                    //create variable
                    var = new Variable();
                    var.id = GetNewId();
                    var.name = name;

                    ids.Add(var.id, var);
                    names.Add(name, var);
                }
                var.AddConsumer(s);
                return var;

            }
        }

        public void RemoveConsumerForVariable(string name, IService s)
        {
            Variable var;
            lock (this)
            {
                if (!names.TryGetValue(name, out var))
                {
                    throw new ArgumentException("Variable '" + name + "' unknown");
                }

                // Any unsubscribe or stop of discovery happens inside RemoveConsumer, before the
                // emptiness check.
                var.RemoveConsumer(s);

                if (var.IsEmpty())
                {
                    ids.Remove(var.id);
                    names.Remove(name);
                }
            }
        }

        public void RemoveService(IService s)
        {
            lock (this)
            {
                // The values are copied first because empty variables are removed from names
                // inside the loop.
                List<Variable> values = new List<Variable>(names.Values);

                foreach (var variable in values)
                {
                    // Each role is checked separately, so a service that both publishes and
                    // consumes a variable leaves both lists.
                    if (variable.ContainsConsumer(s))
                    {
                        variable.RemoveConsumer(s);
                    }

                    if (variable.ContainsPublisher(s))
                    {
                        variable.RemovePublisher(s);
                    }

                    if (variable.IsEmpty())
                    {
                        ids.Remove(variable.id);
                        names.Remove(variable.name);
                    }
                }
            }
        }

        public void DiscoverPublisherForVariable(string name)
        {
            if (name == "*")
            {
                // A copy: variables are added on other threads meanwhile.
                List<Variable> values;
                lock (this) values = new List<Variable>(names.Values);
                foreach (var variable in values)
                {
                    variable.DiscoverPublisher();
                }
                return;
            }
            else
            {
                // The lookup runs without the manager lock, and the name must already be
                // registered.
                Variable var = names[name];
                var.DiscoverPublisher();
            }
        }

        public void SubscribeACKPublisherForVariable(string name, TransportAddress data)
        {
            // This unlocked lookup only has an effect if the variable has consumers and a remote
            // current publisher.
            Variable var = names[name];
            var.SubscribeACK(data);
        }

        public void ShowVariablesInfo()
        {
            // The lock is held while printing, so the table cannot change during the listing.
            lock (this)
            {
                if (names.Count == 0)
                {
                    Console.WriteLine("------------------------------------------------------");
                    Console.WriteLine("No variables known");
                }
                else
                    foreach (var variable in names.Values)
                    {
                        Console.WriteLine("------------------------------------------------------");
                        Console.WriteLine("{0} [{1}]", variable.name, variable.id);
                        variable.ShowVariableInfo();
                    }
            }
        }
    }
}
