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
        /// Locks on the list, while Add and Remove lock on this object, so the two do not exclude
        /// each other.
        /// </summary>
        public void Close()
        {
            lock (connections)
            {
                foreach (Connection connection in connections)
                {
                    connection.Close();
                }

                connections.Clear();
            }
        }

        public void Close(Connection connection)
        {
            lock (connections)
            {
                connection.Close();
                // Remove takes a second lock on this object while the list lock is still held.
                Remove(connection);
            }
        }
    }
}
