/*
 * Declares an empty class that has only a parameterless constructor and no state.
 */
namespace VAS
{
    public class WpsManager
    {
        public WpsManager()
        {
        }

    }


    
}
