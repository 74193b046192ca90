using System.Linq;

namespace StorageInterface
{
    //This a data structure used to load a file
    //filePath is the path to the file
    //primitive is the type of file it is i.e. JPG
    //sourceService is the service that can pull the file from storage
    public class LoadItem
    {
        public string filePath;
        public string primitive;
        public string sourceService;
        /// <summary>
        /// Assigns arguments unchanged without validation; an empty or null filePath is accepted
        /// here and only fails wherever the path is used.
        /// </summary>
        public LoadItem(string filePath, string primitive, string sourceService)
        {
            this.filePath = filePath;
            this.primitive = primitive;
            this.sourceService = sourceService;
        }
    }
}
