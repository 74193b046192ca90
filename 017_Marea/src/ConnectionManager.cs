/*
 * Keeps a list of open connections so they can be closed one at a time or all at once. Add, Remove
 * and Close() guard the list by locking on the manager itself.
 */
using System.Collections.Generic;

namespace Marea
{
    public class ConnectionManager
    {
        protected List<Connection> connections;

        public ConnectionManager()
        {
            connections = new List<Connection>();
        }

        public void Remove(Connection connection)
        {
            lock (this)
            {
                connections.Remove(connection);
            }
        }

        public void Add(Connection connection)
        {
            lock (this)
            {
                connections.Add(connection);
            }
        }

        /// <summary>
        /// Locks on this object, as Add and Remove do, so the two exclude
        /// each other.
        /// </summary>
        public void Close()
        {
            lock (this)
            {
                // Every connection is closed before the list is emptied, so none stays registered
                // after Close returns.
                foreach (Connection connection in connections)
                {
                    connection.Close();
                }

                connections.Clear();
            }
        }

        public void Close(Connection connection)
        {
            // Closes the connection first and then drops it through Remove, which also takes the
            // manager's own lock inside this one.
            lock (connections)
            {
                connection.Close();
                Remove(connection);
            }
        }
    }
}
