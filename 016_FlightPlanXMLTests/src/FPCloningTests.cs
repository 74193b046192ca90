/*
 * Checks that DeepCopy on a flight plan, and on its fixes collection, produces a graph of distinct
 * objects holding equal content. DeepCopyFP loads an embedded plan, copies it and checks its
 * top-level fields. It then descends through CheckStages, which pairs each stage with its copy and
 * calls CheckLegs. CheckLegs pairs legs by id and calls CheckWaypoints on their destinations.
 * LocaleInfo is the one member expected to be shared rather than copied. DeepCopyFixes copies the
 * fixes collection on its own and compares it fix by fix.
 */
using System;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using FlightPlan;

namespace FlightPlanXMLTests
{
    [TestClass]
    public class FPCloningTests
    {
        public FPCloningTests()
        {
        }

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
		/// Compares an original waypoint d1 with its copy d2. A null original requires a null copy,
		/// which also covers legs without a destination. Otherwise each member must be a different
		/// instance with an equal value. The fix and leg are matched by id only, because CheckLegs
		/// already walks the legs' own contents.
		/// </summary>
		public void CheckWaypoints(Waypoint d1, Waypoint d2)
		{
			if (d1 == null)
			{
				Assert.IsNull(d2);
				return;
			}
			Assert.AreNotSame(d1, d2);
			if (d1.altitude != null)
			{
				Assert.AreNotSame(d1.altitude, d2.altitude);
				Assert.AreEqual(d1.altitude, d2.altitude);
			}
			else
				Assert.IsNull(d2.altitude);
			if (d1.fix != null)
			{
				Assert.AreNotSame(d1.fix, d2.fix);
				Assert.AreEqual(d1.fix.Id, d2.fix.Id);
			}
			else
				Assert.IsNull(d2.fix);
			Assert.AreNotSame(d1.flyOver, d2.flyOver);
			Assert.AreEqual(d1.flyOver, d2.flyOver);
			Assert.AreNotSame(d1.latitude, d2.latitude);
			// Coordinates are compared through AsDouble within 0.00001, so tiny conversion
			// differences still pass; for example, 41.5 against 41.500004 is accepted.
			Assert.IsTrue(
				Math.Abs(d1.latitude.AsDouble() - d2.latitude.AsDouble()) < 0.00001);
			Assert.AreNotSame(d1.leg, d2.leg);
			Assert.AreEqual(d1.leg.id, d2.leg.id);
			Assert.AreNotSame(d1.longitude, d2.longitude);
			Assert.IsTrue(
				Math.Abs(d1.longitude.AsDouble() - d2.longitude.AsDouble()) < 0.00001);
			if (d1.speed != null)
			{
				Assert.AreNotSame(d1.speed, d2.speed);
				Assert.AreEqual(d1.speed, d2.speed);
			}
			else
				Assert.IsNull(d2.speed);
			Assert.AreNotSame(d1.vas_id, d2.vas_id);
			Assert.AreEqual(d1.vas_id, d2.vas_id);
		}

        /// <summary>
        /// Requires equal counts and then looks up every original leg in the copy by the same id,
        /// so each original must have a counterpart in lc2.
        /// </summary>
        public void CheckLegs(LegsCollection lc1, LegsCollection lc2)
        {
            Assert.AreNotSame(lc1, lc2);
            Assert.AreEqual(lc1.Count, lc2.Count);
            foreach (Leg x in lc1)
            {
                Leg l2 = (Leg)lc2[x.id];
                Assert.AreNotSame(x, l2);
                CheckWaypoints(x.destination, l2.destination);
                Assert.AreNotSame(x.id, l2.id);
                // The next, parent and prev links of the copied leg must not be the original
                // objects but must carry the same ids, so the link structure is rebuilt inside the
                // copy.
                if (x.next != null)
                {
                    Assert.AreNotSame(x.next, l2.next);
                    Assert.AreEqual(x.next.id, l2.next.id);
                }
                else
                    Assert.IsNull(l2.next);
                if (x.parent != null)
                {
                    Assert.AreNotSame(x.parent, l2.parent);
                    Assert.AreEqual(x.parent.id, l2.parent.id);
                }
                else
                    Assert.IsNull(l2.parent);
                if (x.prev != null)
                {
                    Assert.AreNotSame(x.prev, l2.prev);
                    Assert.AreEqual(x.prev.id, l2.prev.id);
                }
                else
                    Assert.IsNull(l2.prev);
                Assert.AreNotSame(x.stage, l2.stage);
                Assert.AreEqual(x.stage.id, l2.stage.id);
            }
        }

        /// <summary>
        /// Pairs each original stage with the stage in sl2 whose ID matches, then checks the
        /// stage's fields and hands its legsCol to CheckLegs.
        /// </summary>
        public void CheckStages(StageList sl1, StageList sl2)
        {
            Assert.AreNotSame(sl1, sl2);
            Assert.AreEqual(sl1.Count, sl2.Count);
            foreach (Stage s1 in sl1)
            {
                Stage x = sl2.Find(delegate(Stage s) { return s.ID == s1.ID; });
                Assert.AreNotSame(s1, x);
                Assert.AreNotSame(s1.description, x.description);
                Assert.AreEqual(s1.description, x.description);
                Assert.AreNotSame(s1.finalLegs, x.finalLegs);
                // For finalLegs and initialLegs only the distinctness of each paired leg is
                // asserted; the legs' full contents are checked afterwards through legsCol.
                foreach (Leg l1 in s1.finalLegs)
                {
                    Leg l2 = x.finalLegs.Find(delegate(Leg l) { return l.ID == l1.ID; });
                    Assert.AreNotSame(l1, l2);
                }
                Assert.AreNotSame(s1.id, x.id);
                Assert.AreEqual(s1.id, x.id);
                Assert.AreNotSame(s1.initialLegs, x.initialLegs);
                foreach (Leg l1 in s1.initialLegs)
                {
                    Leg l2 = x.initialLegs.Find(delegate(Leg l) { return l.ID == l1.ID; });
                    Assert.AreNotSame(l1, l2);
                }
                Assert.AreNotSame(s1.manualOnly, x.manualOnly);
                Assert.AreEqual(s1.manualOnly, x.manualOnly);
                Assert.AreNotSame(s1.name, x.name);
                Assert.AreEqual(s1.name, x.name);
                Assert.AreNotSame(s1.type, x.type);
                Assert.AreEqual(s1.type, x.type);
                // The copied stage's flightPlan back-reference must differ from the original's, so
                // the stage does not point back into the source plan.
                Assert.AreNotSame(s1.flightPlan, x.flightPlan);
                CheckLegs(s1.legsCol, x.legsCol);
            }
        }

        /// <summary>
        /// Loads the basic plan resource and verifies the whole copied hierarchy: plan, stages,
        /// legs and waypoints.
        /// </summary>
        [TestMethod]
        public void DeepCopyFP()
        {
            FlightPlan.FlightPlan fp = ResourceReader.LoadFP("FlightPlanXMLTests.FlightPlan-Basico.xml");
            Assert.IsNotNull(fp);
            FlightPlan.FlightPlan fp2 = fp.DeepCopy();
            Assert.AreNotSame(fp.description, fp2.description);
            Assert.AreEqual(fp.description, fp2.description);
            Assert.AreNotSame(fp.Fixes, fp2.Fixes);
            Assert.AreNotSame(fp.id, fp2.id);
            Assert.AreEqual(fp.id, fp2.id);
            // The copy is expected to hold the very same LocaleInfo instance as the source.
            Assert.AreSame(fp.LocaleInfo, fp2.LocaleInfo);
            Assert.AreNotSame(fp.name, fp2.name);
            Assert.AreEqual(fp.name, fp2.name);
            Assert.AreNotSame(fp.stages, fp2.stages);
            CheckStages(fp.stages, fp2.stages);
        }

        /// <summary>
        /// Copies only the fixes of a plan and compares each copied fix with the original that has
        /// the same Id.
        /// </summary>
        [TestMethod]
        public void DeepCopyFixes()
        {
            FlightPlan.FlightPlan fp = ResourceReader.LoadFP("FlightPlanXMLTests.VOR-HUE-b1900d.xml");
            Assert.IsNotNull(fp);
            FixesCollection fc = fp.Fixes.DeepCopy();
            Assert.AreNotSame(fc, fp.Fixes);
            Assert.AreEqual(fc.Count, fp.Fixes.Count);
            foreach (Fix f in fc)
            {
                // Every fix is cast to RwyFix, so the test relies on this resource holding runway
                // fixes only.
                RwyFix nf = f as RwyFix;
                // The original is fetched from fp.Fixes by the copied fix's Id, pairing the two
                // collections by key rather than by position.
                RwyFix of = fp.Fixes[nf.Id] as RwyFix;
                Assert.AreNotSame(nf.Id, of.Id);
                Assert.AreEqual(nf.Id, of.Id);
                Assert.AreNotSame(nf.Lat, of.Lat);
                Assert.IsTrue(
                    Math.Abs(nf.Lat.AsDouble() - of.Lat.AsDouble())
                    < 0.00001);
                Assert.AreNotSame(nf.Lon, of.Lon);
                Assert.IsTrue(
                    Math.Abs(nf.Lon.AsDouble() - of.Lon.AsDouble())
                    < 0.00001);
                Assert.AreNotSame(nf.Name, of.Name);
                Assert.AreEqual(nf.Name, of.Name);
                Assert.AreNotSame(nf.Description, of.Description);
                Assert.AreEqual(nf.Description, of.Description);
                Assert.AreNotSame(nf.Altitude, of.Altitude);
                Assert.AreEqual(nf.Altitude, of.Altitude);
                Assert.AreNotSame(nf.Heading, of.Heading);
                Assert.AreEqual(nf.Heading, of.Heading);
                Assert.AreNotSame(nf.Length, of.Length);
                Assert.AreEqual(nf.Length, of.Length);
            }
        }
    }
}
