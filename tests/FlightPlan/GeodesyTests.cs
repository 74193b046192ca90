using System;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    /// <summary>
    /// geo_inverse_wgs_84 cases that once returned 0, overflowed the stack or never returned:
    /// a start at the North Pole, equatorial antipodes, the same pole, pole to pole and a
    /// near-antipodal pair that does not converge.
    /// </summary>
    [TestClass]
    public class GeodesyTests
    {
        delegate int Inverse(double alt, double lat1, double lon1, double lat2, double lon2,
            out double az1, out double az2, out double s);

        const double HalfMeridian = 20003931.459;

        static void CheckSpecialCases(Inverse inverse)
        {
            double az1, az2, s;
            Func<double, double, double, double, double> dist = (lat1, lon1, lat2, lon2) =>
            {
                inverse(0, lat1, lon1, lat2, lon2, out az1, out az2, out s);
                return s;
            };

            Assert.AreEqual(5017021.351, dist(90, 0, 45, 10), 1.0, "start at the North Pole");
            Assert.AreEqual(HalfMeridian, dist(0, 0, 0, 180), 1.0, "equatorial antipodes");
            Assert.AreEqual(0.0, dist(-90, 0, -90, 30), 1e-6, "same pole");
            Assert.AreEqual(HalfMeridian, dist(90, 0, -90, 0), 1.0, "pole to pole");
            Assert.AreEqual(HalfMeridian, dist(-90, 0, 90, 30), 1.0, "pole to pole, northwards");
            Assert.AreEqual(HalfMeridian, dist(45, 0, -45, 180), 1.0, "antipodes off the equator");
            // Does not converge: must give up with a nonzero count instead of looping forever.
            Assert.AreNotEqual(0, inverse(0, -5, 0, 4.5, 179.65, out az1, out az2, out s));
        }

        [TestMethod, Timeout(10000)]
        public void FlightPlanGeodesyHandlesPolesAndAntipodes()
        {
            CheckSpecialCases(global::Utils.Geodesy.geo_inverse_wgs_84);
        }

        [TestMethod, Timeout(10000)]
        public void VirtualAutopilotGeodesyHandlesPolesAndAntipodes()
        {
            CheckSpecialCases(global::VirtualAutopilot.FlightGear.Geodesy.geo_inverse_wgs_84);
        }

        [TestMethod, Timeout(10000)]
        public void VirtualAutopilotLiteGeodesyHandlesPolesAndAntipodes()
        {
            CheckSpecialCases(global::VirtualAutopilotLite.FlightGear.Geodesy.geo_inverse_wgs_84);
        }
    }
}
