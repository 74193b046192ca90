/*
 * Checks what FlightPlanHelper derives from a plan parsed out of the inline XML: the ordered legs
 * the GoTo list shows and the box the map zooms to. Parse turns the string into a checked
 * FlightPlan, and Ids flattens GetPath to leg ids joined by spaces. The path test also sets a
 * condition with Updater.UpdateCondition and checks that GetPath follows the other branch
 * afterwards.
 */
using System.Linq;
using System.Windows;
using FlightPlan;
using FlightPlanMonitor;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    /// <summary>
    /// The path the monitor's GoTo list shows and the box it zooms to, from a parsed plan.
    /// </summary>
    [TestClass]
    public class FlightPlanHelperTests
    {
        // Two stages; in s2 the intersection X goes on by A (default) or B as condition C1 says.
        const string Plan = @"<FlightPlan xmlns:fp='http://tortadex.syretia.es/schema/FlightPlan/1.1' xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'>
  <Locale><speedUnits>ms</speedUnits><altitudeUnits>m</altitudeUnits><distanceUnits>m</distanceUnits><decimalSeparator>.</decimalSeparator><groupSeparator></groupSeparator></Locale>
  <Fixes/><EmergencyPlans/>
  <MainFP id='fp'><name>fp</name><description>d</description><stages>
  <stage id='s1' type='Taxi'><name>s1</name><legs>
    <leg id='L1' xsi:type='fp:IFLeg'><dest><coordinates>41.5 2.0</coordinates></dest><next>L2</next></leg>
    <leg id='L2' xsi:type='fp:TFLeg'><dest><coordinates>41.4 2.3</coordinates></dest></leg>
  </legs><initialLegs>L1</initialLegs><finalLegs>L2</finalLegs></stage>
  <stage id='s2' type='TakeOff'><name>s2</name><legs>
    <leg id='X' xsi:type='fp:IntersectionLeg'><dest><coordinates>41.45 2.1</coordinates></dest><next>A</next><nextList>A B</nextList><nextCond>C1</nextCond></leg>
    <leg id='A' xsi:type='fp:TFLeg'><dest><coordinates>41.6 2.2</coordinates></dest><next>L4</next></leg>
    <leg id='B' xsi:type='fp:TFLeg'><dest><coordinates>41.3 1.9</coordinates></dest><next>L4</next></leg>
    <leg id='L4' xsi:type='fp:TFLeg'><dest><coordinates>41.5 2.0</coordinates></dest></leg>
  </legs><initialLegs>X</initialLegs><finalLegs>L4</finalLegs></stage></stages></MainFP>
</FlightPlan>";

        static FlightPlan.FlightPlan Parse()
        {
            // Each test parses its own plan, so the condition the path test sets does not carry
            // over into the box test.
            XMLFPParser parser = new XMLFPParser();
            parser.SetContent(Plan);
            FlightPlan.FlightPlan fp = parser.Parse();
            fp.Check();
            return fp;
        }

        static string Ids(FlightPlan.FlightPlan fp)
        {
            // Joins the ids with single spaces, so a whole path compares as one string, e.g. "L1
            // L2 X A L4".
            return string.Join(" ", FlightPlanHelper.GetPath(fp).Select(l => l.id));
        }

        [TestMethod]
        public void ThePathCrossesStagesAndFollowsTheConditionOnceItIsSet()
        {
            FlightPlan.FlightPlan fp = Parse();
            // Stage s1 gives L1 then L2; stage s2 starts at X, goes on by its default next A, then
            // L4.
            Assert.AreEqual("L1 L2 X A L4", Ids(fp));
            // As FlightPlanManagmet.ConditionStatus does when the manager acknowledges the condition.
            Updater.UpdateCondition("C1", 1, fp);
            // With C1 set to 1 the path leaves X by B instead of A; every other leg stays where it
            // was.
            Assert.AreEqual("L1 L2 X B L4", Ids(fp));
        }

        [TestMethod]
        public void TheBoxSpansEveryDestinationSouthWestCornerFirst()
        {
            // Coordinates are latitude then longitude, and the point holds longitude in X and
            // latitude in Y: the minimum 1.9/41.3 both come from B, the maximum longitude 2.3 from
            // L2 and the maximum latitude 41.6 from A.
            Point[] box = FlightPlanHelper.GetFlightPlanBoundiBox(Parse());
            Assert.AreEqual(1.9, box[0].X, 1e-3);
            Assert.AreEqual(41.3, box[0].Y, 1e-3);
            Assert.AreEqual(2.3, box[1].X, 1e-3);
            Assert.AreEqual(41.6, box[1].Y, 1e-3);
        }
    }
}
