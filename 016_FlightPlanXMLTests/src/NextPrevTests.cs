/*
 * Checks that the legs of loaded flight plans are linked across the whole plan. Every
 * non-intersection leg must have a Next, unless it is a final leg of the last stage. It must also
 * have a Prev, unless it is an initial leg of the first stage. Intersection legs are skipped in
 * both directions. Each of the two embedded plans is tested for Next and for Prev separately.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using FlightPlan;

namespace FlightPlanXMLTests
{
    [TestClass]
    public class NextPrevTests
    {
        public NextPrevTests()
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
        /// With three stages, the loop covers indices 0 and 1, where every leg needs Next. Stage 2
        /// is handled below, where a missing Next is allowed only when GetIndexOfFinal finds the
        /// leg among the final legs. The plan must have at least one stage.
        /// </summary>
        private void NextAlwaysAccessible(FlightPlan.FlightPlan fp)
        {
            for (int i = 0; i < fp.stages.Count - 1; ++i)
            {
                Stage s = fp.stages[i];
                foreach (Leg e in s.legsCol)
                {
                    Leg l = e;
                    if (l is IntersectionLeg)
                        continue;
                    // The message names the failing leg by its ID.
                    Assert.IsNotNull(l.Next,"{0} failed!",l.ID);
                }
            }
            Stage sf = fp.stages[fp.stages.Count - 1];
            foreach (Leg e in sf.legsCol)
            {
                Leg l = e;
                if (l is IntersectionLeg)
                    continue;
                Assert.IsTrue(l.Next != null || sf.GetIndexOfFinal(l) >= 0, "{0} failed!",l.ID);
            }
        }

        /// <summary>
        /// Mirror of NextAlwaysAccessible. In the first stage a leg may lack Prev only if
        /// GetIndexOfInitial finds it among the initial legs; in all later stages Prev is required.
        /// </summary>
        private void PrevAlwaysAccessible(FlightPlan.FlightPlan fp)
        {
            Stage s1 = fp.stages[0];
            foreach (Leg e in s1.legsCol)
            {
                Leg l = e;
                if (l is IntersectionLeg)
                    continue;
                Assert.IsTrue(l.Prev != null || s1.GetIndexOfInitial(l) >= 0);
            }
            // Starts at 1 because stage 0 was handled above with the initial-leg exemption.
            for (int i = 1; i < fp.stages.Count; ++i)
            {
                Stage s = fp.stages[i];
                foreach (Leg e in s.legsCol)
                {
                    Leg l = e;
                    if (l is IntersectionLeg)
                        continue;
                    Assert.IsNotNull(l.Prev, "{0} failed!", l.ID);
                }
            }
        }

        /// <summary>
        /// First plan resource, Next direction; the Prev test below loads the same resource
        /// separately.
        /// </summary>
        [TestMethod]
        public void NextLegAlwaysAccessibleFP1()
        {
            FlightPlan.FlightPlan fp = ResourceReader.LoadFP("FlightPlanXMLTests.HotSpotIgualada_BLegs.xml");
            Assert.IsNotNull(fp);
            NextAlwaysAccessible(fp);
        }

        [TestMethod]
        public void PrevLegAlwaysAccessibleFP1()
        {
            FlightPlan.FlightPlan fp = ResourceReader.LoadFP("FlightPlanXMLTests.HotSpotIgualada_BLegs.xml");
            Assert.IsNotNull(fp);
            PrevAlwaysAccessible(fp);
        }

        /// <summary>
        /// Second plan resource, which DeepCopyFixes also uses.
        /// </summary>
        [TestMethod]
        public void NextLegAlwaysAccessibleFP2()
        {
            FlightPlan.FlightPlan fp = ResourceReader.LoadFP("FlightPlanXMLTests.VOR-HUE-b1900d.xml");
            Assert.IsNotNull(fp);
            NextAlwaysAccessible(fp);
        }

        [TestMethod]
        public void PrevLegAlwaysAccessibleFP2()
        {
            FlightPlan.FlightPlan fp = ResourceReader.LoadFP("FlightPlanXMLTests.VOR-HUE-b1900d.xml");
            Assert.IsNotNull(fp);
            PrevAlwaysAccessible(fp);
        }
    }
}
