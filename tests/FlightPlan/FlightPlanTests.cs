/*
 * Parses one inline plan with XMLFPParser and checks three behaviours. Stage navigation steps over
 * a stage marked Ignore in both directions. A plan saved by XMLFPWriter under a comma-decimal
 * culture parses back with the same numbers and text. Utils.BlockingQueue blocks a Dequeue issued
 * after Clear until a new item arrives.
 */
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using FlightPlan;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    /// <summary>
    /// Plan navigation across stages, writing a plan back out, and the queue 010 feeds waypoints through.
    /// </summary>
    [TestClass]
    public class FlightPlanTests
    {
        // After the ignored taxi and take-off: a departure and a route of one leg each, then a mission ending in a scan.
        const string Plan = @"<FlightPlan xmlns:fp='http://tortadex.syretia.es/schema/FlightPlan/1.1' xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'>
  <Locale><speedUnits>ms</speedUnits><altitudeUnits>m</altitudeUnits><distanceUnits>m</distanceUnits><decimalSeparator>.</decimalSeparator><groupSeparator></groupSeparator></Locale>
  <Fixes/><EmergencyPlans/>
  <MainFP id='fp'><name>fp</name><description>d</description><stages>
    <stage id='taxi' type='Taxi' ignore='true'/><stage id='takeoff' type='TakeOff' ignore='true'/>
    <stage id='s1' type='Departure'><name>s1</name><legs><leg id='A' xsi:type='fp:IFLeg'><dest><coordinates>41.5 2.0</coordinates></dest></leg></legs><initialLegs>A</initialLegs><finalLegs>A</finalLegs></stage>
    <stage id='s2' type='Route'><name>s2</name><legs><leg id='B' xsi:type='fp:TFLeg'><dest><coordinates>41.51 2.01</coordinates></dest></leg></legs><initialLegs>B</initialLegs><finalLegs>B</finalLegs></stage>
    <stage id='s3' type='Mission'><name>s3</name><legs><leg id='C' xsi:type='fp:TFLeg'><dest><coordinates>41.52 2.02</coordinates></dest><next>D</next></leg>
      <leg id='D' xsi:type='fp:ScanPointLeg'><dest><coordinates>41.53 2.03</coordinates></dest><course>90.5</course><d1>1500.25</d1><d2>600.75</d2></leg></legs><initialLegs>C</initialLegs><finalLegs>D</finalLegs></stage>
  </stages></MainFP>
</FlightPlan>";

        /// <summary>
        /// Each call parses the text afresh, so a change such as setting Ignore on a stage stays
        /// within the test that made it.
        /// </summary>
        static FlightPlan.FlightPlan Parse(string xml)
        {
            XMLFPParser parser = new XMLFPParser();
            parser.SetContent(xml);
            return parser.Parse();
        }

        [TestMethod]
        public void AnIgnoredStageIsSteppedOverBothWays()
        {
            FlightPlan.FlightPlan fp = Parse(Plan);
            // With s2 ignored, s1 and s3 become neighbours: after s1's final leg A comes s3's
            // initial leg C, and before C comes A.
            fp.FindStage("s2").Ignore = true;
            Assert.AreEqual("C", fp.GetNextToFinal(fp.FindStage("s1"), fp.FindLeg("A")).id);
            Assert.AreEqual("A", fp.GetPrevToInitial(fp.FindStage("s3"), fp.FindLeg("C")).id);
        }

        [TestMethod]
        public void APlanWrittenUnderACommaCultureReadsBackTheSame()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // es-ES writes 1500.25 as 1500,25, so the round trip checks that the numbers survive
            // writing and reading; finally restores the thread's culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("es-ES");
            try
            {
                // One taxi stage: the last stage's legs alone.
                FlightPlan.FlightPlan fp = Parse(Plan.Substring(0, Plan.IndexOf("<stage ")) +
                    "<stage id='s3' type='Taxi'>" + Plan.Substring(Plan.IndexOf("<name>s3")).Replace("fp:TFLeg", "fp:IFLeg"));
                // The ampersand has to be escaped on writing for the saved file to parse again.
                fp.description = "A & B";
                string path = System.IO.Path.GetTempFileName();
                XMLFPWriter.Save(fp, path);
                FlightPlan.FlightPlan back = Parse(System.IO.File.ReadAllText(path));
                System.IO.File.Delete(path);
                Assert.AreEqual("A & B", back.description);
                Leg d = back.FindLeg("D");
                // D is the ScanPointLeg, so the parsed leg casts to ScanPoint to read d1.
                Assert.AreEqual(1500.25, ((ScanPoint)d).d1, 1e-6);
                Assert.AreEqual(41.53, d.destination.latitude.AsDouble(), 1e-9);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [TestMethod]
        public void ADequeueAfterAClearWaitsForTheNextItem()
        {
            Utils.BlockingQueue<string> queue = new Utils.BlockingQueue<string>();
            queue.Enqueue("a");
            queue.Enqueue("b");
            // Clear drops a and b, so neither may reach the Dequeue that follows.
            queue.Clear();
            Task<string> next = Task.Run(() => queue.Dequeue());
            // No result within 300 ms shows the Dequeue is blocked, not returning a cleared item.
            Assert.IsFalse(next.Wait(300), "a Dequeue on the cleared queue returned");
            queue.Enqueue("c");
            // The next Enqueue wakes the blocked Dequeue, which returns c.
            Assert.AreEqual("c", next.Result);
        }
    }
}
