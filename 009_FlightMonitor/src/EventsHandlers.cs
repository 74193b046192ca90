/*
 * Event ids plus an EventFired callback carrying a string id and a payload.
 */
#region
using USAL;
#endregion


namespace FlightMonitor
{
    public enum EventList
    {
        FlightPlanManagerACK=0,
        /// <summary>
        /// newWp takes the implicit value 1.
        /// </summary>
        newWp
    }

    public delegate void EventFired(string id, object obj);
}
