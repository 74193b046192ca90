/*
 * Declares a storage contract that stores and returns data streams by service and path, searches
 * them, and clears or restarts.
 */
using System.IO;

namespace StorageInterface
{
    public interface IStorage
    {
        void StartUp(string RootDirectory);
        int Write(string service, string path, Stream data);

        /// <summary>
        /// The stream comes back through the out parameter, and the bool reports the result.
        /// </summary>
        bool Read(string service, string path, out Stream data);

        string[] Search(string query);

        bool ClearAll();

        bool Restart();
    }
}
