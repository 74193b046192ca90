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

        /// <summary>The 5 Hz frame at the offsets the VAS decoder reads (020 Telemetry5Hz).</summary>
        [TestMethod]
        public void Telemetry5HzEncodesPositionSpeedsAndTime()
        {
            Parameters p = new Parameters();
            p.Create(GatewayTest.Telemetry.Split('\t'));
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
