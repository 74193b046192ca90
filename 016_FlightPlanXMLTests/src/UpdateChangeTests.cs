/*
 * MSTest cases that check how an update document changes a flight plan. Each test loads the same
 * base plan through ResourceReader.LoadFP and an update XML through ResourceReader.LoadUpdate,
 * both named by embedded-resource paths. It then builds an Updater over the XML and that plan and
 * calls Update. The test reads the stages and legs back from the same plan object, so Update is
 * expected to change the plan in place rather than return a new one. Each test loads its own fresh
 * copy, so no test depends on changes made by another.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using FlightPlan;
using System.Linq;
namespace FlightPlanXMLTests
{
    /// <summary>
    ///This is a test class for UpdateChangeTests and is intended
    ///to contain all UpdateChangeTests Unit Tests
    ///</summary>
    [TestClass()]
    public class UpdateChangeTests
    {



        /// <summary>
        /// Backing field for TestContext; MSTest sets the property on each test class instance
        /// before running its tests.
        /// </summary>
        private TestContext testContextInstance;

        /// <summary>
        ///Gets or sets the test context which provides
        ///information about and functionality for the current test run.
        ///</summary>
        public TestContext TestContext
        {
            get
            {
                return testContextInstance;
            }
            set
            {
                testContextInstance = value;
            }
        }

        /// <summary>
        /// Test a la actualizacion de la descripción y el name del flightplan 
        /// </summary>

        [TestMethod()]
        public void UpdateDescrptionandNameFlightPlan()
        {
            FlightPlan.FlightPlan fp = ResourceReader.LoadFP ("FlightPlanXMLTests.FlightPlan-Basico.xml");
            // Precondition: the base plan must not already hold the expected text, or the later
            // check would pass without any update having happened.
            Assert.AreNotEqual ( fp.description, "Descripción nueva");
            string xml = ResourceReader.LoadUpdate ("FlightPlanXMLTests.UpdateXML.Description-FlghtPlan.xml");
            // Update must run before any of the assertions, because they read fields of fp
            // directly.
            Updater up = new Updater(xml, fp);
            up.Update();
            
            Assert.AreEqual (fp.name, "FPBasicoModificado");
            Assert.AreEqual ( fp.description, "Descripción nueva");
        }

        /// <summary>
        /// Test a la actualizacion de la descripción y el nombre de Stage
        /// </summary>

        [TestMethod()]
        public void UpdateDescrptionandNameStage()
        {
            FlightPlan.FlightPlan fp = ResourceReader.LoadFP("FlightPlanXMLTests.FlightPlan-Basico.xml");
            string xml = ResourceReader.LoadUpdate("FlightPlanXMLTests.UpdateXML.Description-Stage.xml");
            Updater up = new Updater(xml, fp);
            up.Update();
            // Find returns null when no stage is named "newName", so the next line then throws.
            // The bare catch also swallows a failed AreEqual, so a missing stage and a wrong
            // description both end in the same failure message.
            try
            {
                FlightPlan.Stage st = fp.stages.Find(x => x.name == "newName");
                Assert.AreEqual ( st.description, "new Description");
            }
            catch { Assert.Fail( "Error al cambiar el nombre"); }

        }

        /// <summary>
        /// Test a la actualizacion de la destino Basico
        /// </summary>

        [TestMethod()]
        public void UpdateDestinationBasicLeg()
        {
            FlightPlan.FlightPlan fp = ResourceReader.LoadFP("FlightPlanXMLTests.FlightPlan-Basico.xml");
            string xml = ResourceReader.LoadUpdate("FlightPlanXMLTests.UpdateXML.Destination-BasicLeg.xml");
            Updater up = new Updater(xml, fp);
            up.Update();
            // The stage is found by id, not by name, so a name change made by the update cannot
            // affect this lookup.
            FlightPlan.Stage st = fp.stages.Find ( x => x.id == "depart");
             
            // First throws if no leg has id "L1", which makes the test error out rather than fail
            // an assertion.
            FlightPlan.Leg leg = st.legsCol.First(x => x.id == "L1");
            // Exact double comparison: AsDouble must return exactly 41.509626, with no rounding
            // slack, unlike the rounded checks in the RF, HF and scan tests.
            Assert.AreEqual (leg.destination.latitude.AsDouble(), 41.509626);
            Assert.AreEqual (leg.destination.longitude.AsDouble(), 2.1);
           
            Assert.AreEqual ( leg.destination.altitude, 2000);


            Assert.AreEqual ( leg.destination.speed, 200);
            Assert.AreEqual (leg.destination.flyOver, false);

        }

        /// <summary>
        /// Test a la actualizacion de las intersecciones
        /// </summary>

        [TestMethod()]
        public void UpdateIntersectionLeg()
        {
            FlightPlan.FlightPlan fp = ResourceReader.LoadFP("FlightPlanXMLTests.FlightPlan-Basico.xml");
            string xml = ResourceReader.LoadUpdate("FlightPlanXMLTests.UpdateXML.IntersectionLeg.xml");
            Updater up = new Updater(xml, fp);
           // Looking the stage and leg up before Update checks that they exist in the base plan,
           // since First throws otherwise. The values read here are not used afterwards.
           FlightPlan.Stage st = fp.stages.Find(x => x.id == "traffic");

            FlightPlan.Leg leg = st.legsCol.First(x => x.id == "intersection");

            up.Update();
            // Both are looked up again after Update, so the assertion sees whatever objects the
            // plan holds at that point, even if Update replaced them.
            st = fp.stages.Find(x => x.id == "traffic");

            leg = st.legsCol.First(x => x.id == "intersection");


            // Checks that after the update, the leg that follows the intersection leg in the chain
            // is the one with id "radio".
            Assert.AreEqual (leg.Next.id , "radio");

        }

        /// <summary>
        /// Test a la actualizacion de las legs RF
        /// </summary>

        [TestMethod()]
        public void UpdateRFLeg()
        {
            FlightPlan.FlightPlan fp = ResourceReader.LoadFP("FlightPlanXMLTests.FlightPlan-Basico.xml");
            string xml = ResourceReader.LoadUpdate("FlightPlanXMLTests.UpdateXML.RFLeg.xml");
            Updater up = new Updater(xml, fp);
            up.Update();
            FlightPlan.Stage st = fp.stages.Find(x => x.id == "traffic");

            // The as cast yields null if the leg is not an RFLeg, and the first assertion then
            // throws NullReferenceException.
            RFLeg leg = (st.legsCol.First (x => x.id == "radio")) as RFLeg;


           
            Assert.AreEqual(leg.destination.latitude.AsDouble(), 41.509626);
            Assert.AreEqual(leg.destination.longitude.AsDouble(), 2.1);
            Assert.AreEqual(leg.destination.altitude, 2000);
            Assert.AreEqual(leg.destination.speed, 200);
            // Rounding to three decimals accepts any value within half a thousandth of the target.
            // For example, 41.4548 rounds to 41.455 and passes, while 41.4544 rounds to 41.454 and
            // fails.
            Assert.AreEqual(Math.Round(leg.clatitude.AsDouble(), 3), 41.455);
            Assert.AreEqual(Math.Round(leg.clongitude.AsDouble(), 3), 2.085);
            Assert.AreEqual(leg.direction, Leg.TurnDir.Left);

        }
        /// <summary>
        /// Test a la actualizacion de las legs HF
        /// </summary>

        [TestMethod()]
        public void UpdateHFLeg()
        {
            Stage st;
            HFLeg leg;

            FlightPlan.FlightPlan fp = ResourceReader.LoadFP("FlightPlanXMLTests.FlightPlan-Basico.xml");
            string xml = ResourceReader.LoadUpdate("FlightPlanXMLTests.UpdateXML.HFLeg.xml");
            Updater up = new Updater(xml, fp);
            up.Update();

            st = fp.stages.Find(x => x.id == "traffic");
            // A null here, meaning the leg is missing or is not an HFLeg, makes the assertions
            // below throw instead of failing cleanly.
            leg = (st.legsCol.First(x => x.id == "hold")) as HFLeg;

            Assert.AreEqual(Math.Round(leg.destination.latitude.AsDouble(), 3),41.455);
            Assert.AreEqual(Math.Round(leg.destination.longitude.AsDouble(), 3), 2.175);
            Assert.AreEqual(leg.destination.altitude, 200);
            Assert.AreEqual(leg.destination.speed, 20);
            // Course and the two distances d1 and d2 are compared exactly as numbers, while the
            // position is only compared after rounding.
            Assert.AreEqual(leg.direction, Leg.TurnDir.Right);
            Assert.AreEqual(leg.course, 220);
            Assert.AreEqual(leg.d1, 200);
            Assert.AreEqual(leg.d2, 250);
         
        }

        /// <summary>
        /// Test a la actualizacion de las legs BasicScan
        /// </summary>

        [TestMethod()]
        public void UpdateBasicScan()
        {
            Stage st;
            BasicScan leg;

            FlightPlan.FlightPlan fp = ResourceReader.LoadFP("FlightPlanXMLTests.FlightPlan-Basico.xml");
            string xml = ResourceReader.LoadUpdate("FlightPlanXMLTests.UpdateXML.BasicScan.xml");
            Updater up = new Updater(xml, fp);
            up.Update();

            st = fp.stages.Find(x => x.id == "traffic");
            // The leg with id "basicscan" must be a BasicScan; otherwise leg is null and the next
            // line throws.
            leg = (st.legsCol.First(x => x.id == "basicscan")) as BasicScan;

            Assert.AreEqual(Math.Round(leg.destination.latitude.AsDouble(), 3), 41.455);
            Assert.AreEqual(Math.Round(leg.destination.longitude.AsDouble(), 3), 2.175);
            Assert.AreEqual(leg.destination.altitude, 200);
            Assert.AreEqual(leg.destination.speed, 20);
            // Angle, both dimensions and the separation must all carry exactly the values written
            // in the update XML.
            Assert.AreEqual(leg.angle, 200);
            Assert.AreEqual(leg.dim1, 900);
            Assert.AreEqual(leg.dim2, 700);
            Assert.AreEqual(leg.separation, 20);

        }

        /// <summary>
        /// Test a la actualizacion de las legs iterativas
        /// </summary>

        [TestMethod()]
        public void UpdateIterativeLeg()
        {
            Stage st;
            IterativeLeg leg;

            FlightPlan.FlightPlan fp = ResourceReader.LoadFP("FlightPlanXMLTests.FlightPlan-Basico.xml");
            string xml = ResourceReader.LoadUpdate("FlightPlanXMLTests.UpdateXML.IterativeLeg.xml");
            Updater up = new Updater(xml, fp);
            up.Update();

            st = fp.stages.Find(x => x.id == "traffic");
            // A leg that is missing or is not an IterativeLeg makes leg null, and the assertions
            // below throw.
            leg = (st.legsCol.First(x => x.id == "iterative")) as IterativeLeg;

            // The iterative leg refers to its first and last legs by object, so the checks compare
            // their ids: it should span from "radio" to "L4" with an upper bound of 5.
            Assert.AreEqual(leg.first.id, "radio");
            Assert.AreEqual(leg.last.id, "L4");
            Assert.AreEqual(leg.upperBound, 5);
          

        }

    }
}
