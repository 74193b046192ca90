/*
 * Each test parses one Taxi-stage plan, whose arc center is filled in per call, and then changes
 * it through Updater. The tests check that a hold's condition result is set by UpdateCondition and
 * survives a later change that restates the condition. They also check that moving an arc's center
 * makes Update recompute the arc's radius.
 */
using FlightPlan;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    /// <summary>
    /// Updater paths the 016 tests do not reach: a hold's condition and an arc's radius.
    /// </summary>
    [TestClass]
    public class UpdaterTests
    {
        // One Taxi stage: an initial fix, a hold with condition C1, and an arc around {0}.
        const string Plan = @"<FlightPlan xmlns:fp='http://tortadex.syretia.es/schema/FlightPlan/1.1' xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'>
  <Locale><speedUnits>ms</speedUnits><altitudeUnits>m</altitudeUnits><distanceUnits>m</distanceUnits><decimalSeparator>.</decimalSeparator><groupSeparator></groupSeparator></Locale>
  <Fixes/><EmergencyPlans/>
  <MainFP id='fp'><name>fp</name><description>d</description><stages><stage id='s1' type='Taxi'><name>s1</name><legs>
    <leg id='L1' xsi:type='fp:IFLeg'><dest><coordinates>41.5 2.0</coordinates></dest><next>hold</next></leg>
    <leg id='hold' xsi:type='fp:HFLeg'><dest><coordinates>41.46 2.15</coordinates></dest><next>radio</next>
      <direction>L</direction><course>90</course><d1>1000</d1><d2>500</d2><cond>C1</cond></leg>
    <leg id='radio' xsi:type='fp:RFLeg'><dest><coordinates>41.48 2.1</coordinates></dest><direction>R</direction><center>{0}</center></leg>
  </legs><initialLegs>L1</initialLegs><finalLegs>radio</finalLegs></stage></stages></MainFP>
</FlightPlan>";

        static FlightPlan.FlightPlan Parse(string center)
        {
            XMLFPParser parser = new XMLFPParser();
            // The arc center is the only brace placeholder in Plan, so Format fills just that one
            // value.
            parser.SetContent(string.Format(Plan, center));
            return parser.Parse();
        }

        [TestMethod]
        public void UpdateConditionSetsTheResultOfAHold()
        {
            FlightPlan.FlightPlan fp = Parse("41.47 2.09");
            // UpdateCondition returns the legs it changed; only the hold carries C1, hence a
            // length of one.
            Leg[] changed = Updater.UpdateCondition("C1", 1, fp);
            Assert.AreEqual(1, changed.Length);
            Assert.AreEqual(1, ((HFLeg)fp.FindLeg("hold")).cond.GetResult());
        }

        [TestMethod]
        public void ChangingTheConditionOfAHoldKeepsItsResult()
        {
            FlightPlan.FlightPlan fp = Parse("41.47 2.09");
            Updater.UpdateCondition("C1", 1, fp);
            // The change restates cond C1 on the hold, and the result of 1 set above must not be
            // reset by it.
            new Updater(@"<FlightPlanUpdate xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'><Change><MainFP targetId='fp'><stages><stage targetId='s1'><legs>
                <leg targetId='hold' xsi:type='fp:HFLeg'><cond>C1</cond></leg></legs></stage></stages></MainFP></Change></FlightPlanUpdate>", fp).Update();
            Assert.AreEqual(1, ((HFLeg)fp.FindLeg("hold")).cond.GetResult());
        }

        [TestMethod]
        public void ChangingTheCenterOfAnArcRecomputesItsRadius()
        {
            FlightPlan.FlightPlan fp = Parse("41.47 2.09");
            double before = ((RFLeg)fp.FindLeg("radio")).radius;
            new Updater(@"<FlightPlanUpdate xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'><Change><MainFP targetId='fp'><stages><stage targetId='s1'><legs>
                <leg targetId='radio' xsi:type='fp:RFLeg'><center>41.455 2.085</center></leg></legs></stage></stages></MainFP></Change></FlightPlanUpdate>", fp).Update();
            // The expected radius comes from parsing a plan that holds the new center directly, so
            // Update must derive the radius the same way the parser does.
            double expected = ((RFLeg)Parse("41.455 2.085").FindLeg("radio")).radius;
            // The two centers must give radii more than 1.0 apart, otherwise the final check could
            // pass with the radius left unchanged.
            Assert.AreNotEqual(before, expected, 1.0);
            Assert.AreEqual(expected, ((RFLeg)fp.FindLeg("radio")).radius, 1e-6);
        }
    }
}
