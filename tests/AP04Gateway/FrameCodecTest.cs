using System;
using System.Linq;
using System.Text;
using AP04_Gateway;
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
        /// The 20 Hz and 5 Hz frames at the offsets the VAS decoders read (020 Telemetry20Hz, Telemetry5Hz):
        /// angles and rates in radians with their sign, accelerations as the simulator gives them.
        /// </summary>
        [TestMethod]
        public void TelemetryEncodesAtTheDecodersOffsets()
        {
            Parameters p = new Parameters();
            p.Create(Telemetry.Split('\t'));
            byte[] t20 = new Telemetry20Hz().Create(p);
            Assert.AreEqual(82, t20.Length);
            float[] values = Enumerable.Range(0, 9).Select(i => BitConverter.ToSingle(t20, 2 + 4 * i)).ToArray();
            float rad = (float)(Math.PI / 180);
            float[] expected = { -10 * rad, 5 * rad, 90 * rad, 0.1f, 0.2f, 9.8f, -10 * rad, 0f, 1 * rad };
            for (int i = 0; i < 9; i++) Assert.AreEqual(expected[i], values[i], 1e-6f, "field " + i);
            Assert.AreEqual(12500, BitConverter.ToInt32(t20, 78));

            byte[] f = new Telemetry5aHz().Create(p);
            Assert.AreEqual(50, f.Length);
            CollectionAssert.AreEqual(new byte[] { 0xA5, 0x09 }, f.Take(2).ToArray());
            byte[] d = f.Skip(2).ToArray();
            Assert.AreEqual(41.6, BitConverter.ToDouble(d, 0));
            Assert.AreEqual(-0.9, BitConverter.ToDouble(d, 8));
            CollectionAssert.AreEqual(new[] { 300f, 10f, 0f, 0f, 50f, 52f }, Enumerable.Range(0, 6).Select(i => BitConverter.ToSingle(d, 16 + 4 * i)).ToArray());
            Assert.AreEqual(12500, BitConverter.ToInt32(d, 44));
        }

        /// <summary>SET_WP as the VAS writes it (int flag) and SET_RWY decode by position after the ids.</summary>
        [TestMethod]
        public void CommandsDecodeWaypointAndRunway()
        {
            Waypoint wp = new Waypoint();
            wp.Create(GatewayTest.Bytes((byte)0xAA, (byte)0x01, (byte)7, 0.7, -0.02, 500f, 0));
            Assert.AreEqual(7, wp.index);
            Assert.AreEqual(-0.02, wp.target_lon);
            Assert.AreEqual(500f, wp.target_alt);
            Assert.IsFalse(wp.activated);

            Runway rwy = new Runway();
            rwy.Create(GatewayTest.Bytes((byte)0xAA, (byte)0x03, 0.72, -0.015, 300f, 170f));
            Assert.AreEqual(0.72, rwy.Latitude);
            Assert.AreEqual(-0.015, rwy.Longitude);
            Assert.AreEqual(300f, rwy.Altitude);
            Assert.AreEqual(170f, rwy.Heading);
        }
    }
}
