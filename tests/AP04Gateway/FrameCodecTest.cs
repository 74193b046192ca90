using System;
using System.Linq;
using System.Text;
using AP04_Gateway;
using Vas = VirtualAutopilot;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests.AP04Gateway
{
    /// <summary>The serial frames: CRC and framing, a telemetry payload, command payloads.</summary>
    [TestClass]
    public class FrameCodecTest
    {
        /// <summary>
        /// The simulator's telemetry line, fields 0-27: roll -10, pitch 5, yaw 90 deg; accelerations
        /// 0.1 0.2 9.8; rates -10 0 1 deg/s; controls; time 12.5 s; lat 41.6, lon -0.9, alt 300; velocity
        /// 10 0 0; IAS 50, TAS 52; wind 1 2 0; autopilot mode 0; altitude above ground 0.
        /// </summary>
        const string Telemetry = "-10\t5\t90\t0.1\t0.2\t9.8\t-10\t0\t1\t0\t0\t0\t0\t0\t12.5\t41.6\t-0.9\t300\t10\t0\t0\t50\t52\t1\t2\t0\t0\t0\n";

        [TestMethod]
        public void FrameCarriesStandardCrcAndEscapesDle()
        {
            Assert.AreEqual(0xCBF43926u, new _CRC().return_CRCvalues(Encoding.ASCII.GetBytes("123456789")));

            byte[] payload = { 0xAA, 0x10, 0x05 };
            byte[] crc = BitConverter.GetBytes(Marea.SerialCRC.Calculate(payload, 3));
            var expected = new byte[] { 0x10, 0xAA, 0x10, 0x10, 0x05 }.Concat(crc.SelectMany(b => b == 0x10 ? new byte[] { b, b } : new[] { b }))
                .Concat(new byte[] { 0x10, 0x03 }).ToArray();
            CollectionAssert.AreEqual(expected, new _FullProcess().Create_FullPacket(payload));
        }

        /// <summary>
        /// The 20 Hz and 5 Hz frames read by the VAS's own decoders (020 Telemetry20Hz, Telemetry5Hz, handed
        /// the data after the two ids as AP04Relay hands it on): angles, rates and position in radians with
        /// their sign, accelerations as the simulator gives them.
        /// </summary>
        [TestMethod]
        public void TelemetryDecodesWithTheVasDecoders()
        {
            Parameters p = new Parameters();
            p.Create(Telemetry.Split('\t'));
            Vas.Packet_Structures decoders = Vas.Packet_Structures.getInstance();
            Vas.Parameters v = Vas.GlobalArea_VAS.getInstance().parameters;

            byte[] t20 = new Telemetry20Hz().Create(p);
            Assert.AreEqual(82, t20.Length);
            decoders.telemetry_20hz.Create(t20.Skip(2).ToArray());
            float rad = (float)(Math.PI / 180);
            float[] expected = { -10 * rad, 5 * rad, 90 * rad, 0.1f, 0.2f, 9.8f, -10 * rad, 0f, 1 * rad };
            float[] values = { v.uavAngles.Roll, v.uavAngles.Pitch, v.uavAngles.Yaw, v.uavAcceleration.X, v.uavAcceleration.Y, v.uavAcceleration.Z,
                v.uavRateTurn.X, v.uavRateTurn.Y, v.uavRateTurn.Z };
            for (int i = 0; i < 9; i++) Assert.AreEqual(expected[i], values[i], 1e-6f, "field " + i);
            Assert.AreEqual(12500f, v.missionTime.Timef);

            byte[] f = new Telemetry5aHz().Create(p);
            Assert.AreEqual(50, f.Length);
            CollectionAssert.AreEqual(new byte[] { 0xA5, 0x09 }, f.Take(2).ToArray());
            v.missionTime.Timef = 0;
            decoders.telemetry_5hz.Create(f.Skip(2).ToArray());
            Assert.AreEqual(41.6 * Math.PI / 180, v.uavPosition.Latitude, 1e-12);
            Assert.AreEqual(-0.9 * Math.PI / 180, v.uavPosition.Longitude, 1e-12);
            CollectionAssert.AreEqual(new[] { 300f, 10f, 0f, 0f, 50f, 52f },
                new[] { v.uavPosition.Altitude, v.uavSpeed.North, v.uavSpeed.East, v.uavSpeed.Down, v.airSpeed.Ind_speed, v.airSpeed.True_speed });
            Assert.AreEqual(12500f, v.missionTime.Timef);
        }

        /// <summary>SET_WP (a removal: flag 0) and SET_RWY as the VAS's own encoders write them, after the two ids.</summary>
        [TestMethod]
        public void CommandsDecodeWaypointAndRunway()
        {
            Waypoint wp = new Waypoint();
            wp.Create(new byte[] { 0xAA, 0x01 }.Concat(Vas.SET_WP.Create(new USAL.Waypoint(new USAL.id_wp(), 0.7, -0.02, 500f, 0), false, 7)).ToArray());
            Assert.AreEqual(7, wp.index);
            Assert.AreEqual(-0.02, wp.target_lon);
            Assert.AreEqual(500f, wp.target_alt);
            Assert.IsFalse(wp.activated);

            Runway rwy = new Runway();
            rwy.Create(new byte[] { 0xAA, 0x03 }.Concat(Vas.SET_RWY.Create(new USAL.Runway { Latitude = 0.72, Longitude = -0.015, Altitude = 300, Heading = 170 })).ToArray());
            Assert.AreEqual(0.72, rwy.Latitude);
            Assert.AreEqual(-0.015, rwy.Longitude);
            Assert.AreEqual(300f, rwy.Altitude);
            Assert.AreEqual(170f, rwy.Heading);
        }
    }
}
