/*
 * Plain data holder for a waypoint's north and east position values.
 */
namespace VirtualAutopilot.Rover
{
    public class NEDWaypoint
    {
        public double posNorth_ft;
        public double posEast_ft;
    }
}
