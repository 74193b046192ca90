using System.Linq;

namespace StorageInterface
{
    //This is a data structure used to save a file
    //destinationPath is where the data is going to be stored
    //primitive is the type of file it is i.e. JPG
    //sourceService is the service that can pull the file from storage
    public class SaveItem
    {
        public string destinationPath;
        public string primitive;
        public string sourceService;

        /// <summary>
        /// Stores the three values as given, with no null or empty checks, so any of them may be
        /// null and later consumers must handle that.
        /// </summary>
        public SaveItem(string destinationPath, string primitive, string sourceService)
        {
            // Fields are public and mutable, so callers may change the path after construction.
            this.destinationPath = destinationPath;
            this.primitive = primitive;
            this.sourceService = sourceService;
        }
    }
}
