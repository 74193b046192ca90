using System.Collections.Generic;

namespace Marea
{
    /// <summary>
    /// Base of the primitives (Variable, Event, Function, File): each is known by a name and by a
    /// numeric id.
    /// </summary>
    public class DoubleKeyElement
    {
        public int id;
        public string name;

        public DoubleKeyElement()
        {
        }
    }

    /// <summary>
    /// Keeps the same elements under both keys, name and id.
    /// </summary>
    public class DoubleKeyDictionary<T> where T : DoubleKeyElement
    {
        public Dictionary<string, T> names = new Dictionary<string, T>();
        public Dictionary<int, T> ids = new Dictionary<int, T>();

        public void Add(string name, int id, T t)
        {
            names.Add(name, t);
            ids.Add(id, t);
        }

        public void Remove(int id)
        {
            T t;
            if (ids.TryGetValue(id, out t))
            {
                ids.Remove(id);
                names.Remove(t.name);
            }
        }

        public void Remove(string name)
        {
            T t;
            if (names.TryGetValue(name, out t))
            {
                names.Remove(name);
                ids.Remove(t.id);
            }
        }
    }
}
