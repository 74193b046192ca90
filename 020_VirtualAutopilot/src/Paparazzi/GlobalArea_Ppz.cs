/*
 * Declares a class with no fields and only an empty constructor.
 */
namespace VirtualAutopilot.Paparazzi
{
    class GlobalArea_Ppz
    {
        public GlobalArea_Ppz()
        {
        }
    }
}
