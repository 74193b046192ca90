/*
 * Declares WpsManager, which has only an empty constructor.
 */
using VirtualAutopilotInterface;

namespace VAS
{
    public class WpsManager
    {
        public WpsManager()
        {
          

        }

        
    }
}
