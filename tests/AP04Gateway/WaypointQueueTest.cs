/*
 * Checks that a waypoint added with index 15, the last of the queue's sixteen slots, is the one
 * FlyNextWaypoint hands out when the current index is 14.
 */
using AP04_Gateway;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests.AP04Gateway
{
    /// <summary>The gateway's sixteen-slot flight-plan queue.</summary>
    [TestClass]
    public class WaypointQueueTest
    {
        [TestMethod]
        public void AWaypointInTheLastSlotIsFlownNext()
        {
            Waypoint_Queue queue = new Waypoint_Queue();
            queue.Add_Waypoint(new Waypoint(0.7, 0.02, true, 15));
            Waypoint wp;
            double flyby;
            Assert.AreEqual(1, queue.FlyNextWaypoint(14, out wp, out flyby));
            Assert.AreEqual(15, wp.index);
        }
    }
}
