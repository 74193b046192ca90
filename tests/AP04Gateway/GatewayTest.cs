/*
 * Drives AP04_Gateway.exe through a SerialRig: Check first waits for the three telemetry frame
 * kinds and checks their CRCs, relative rates and start latitude, then writes commands on the
 * serial line and checks that the simulator follows them and that each GET_ request comes back
 * with the values set. Check holds no state of its own and only needs a rig on which the gateway
 * is already running.
 */
using System;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests.AP04Gateway
{
    [TestClass]
    public class GatewayTest
    {
        /// <summary>
        /// Packs each value by its runtime type in the machine's byte order: a byte as one byte,
        /// int, short and float through BitConverter, and anything else cast to double. A plain
        /// literal such as 1 is an int and so takes four bytes.
        /// </summary>
        internal static byte[] Bytes(params object[] values)
        {
            return values.SelectMany(v => v is byte ? new[] { (byte)v } : v is int ? BitConverter.GetBytes((int)v) :
                v is short ? BitConverter.GetBytes((short)v) : v is float ? BitConverter.GetBytes((float)v) : BitConverter.GetBytes((double)v)).ToArray();
        }

        /// <summary>
        /// Job 1: AP04_Gateway.exe between the simulator stand-in (UDP) and the serial line (pty): telemetry
        /// frames at 20, 5 and 1 Hz with valid CRC built from the simulator's values; commands that reach the
        /// simulator (it climbs to the altitude set) or are answered by their GET_ frames.
        /// </summary>
        [TestMethod]
        public void GatewayBridgesSimulatorAndSerialLine()
        {
            using (SerialRig rig = new SerialRig())
            {
                rig.Start("AP04_Gateway.exe");
                Check(rig);
            }
        }

        internal static void Check(SerialRig rig)
        {
            // Frames come back without their CRC: byte 0 is the id (0xA5 telemetry) and byte 1 the
            // sub-id, 0x05, 0x09 and 0x0D for the 1, 5 and 20 Hz frames.
            rig.WaitFrame(f => f[0] == 0xA5 && f[1] == 0x05, "1 Hz");
            byte[] t5 = rig.WaitFrame(f => f[0] == 0xA5 && f[1] == 0x09, "5 Hz");
            rig.WaitFrame(f => f[0] == 0xA5 && f[1] == 0x0D, "20 Hz");
            int badCrc;
            var frames = rig.Frames(out badCrc);
            Assert.AreEqual(0, badCrc);
            int n20 = frames.Count(f => f[1] == 0x0D), n5 = frames.Count(f => f[1] == 0x09), n1 = frames.Count(f => f[1] == 0x05);
            // The counts cover everything captured since the rig started, so after the three waits
            // above each kind has been seen at least once.
            Assert.IsTrue(n20 > n5 && n5 > n1, "20 Hz " + n20 + ", 5 Hz " + n5 + ", 1 Hz " + n1);
            // The latitude double sits right after the two ids; the rig's FlightGear.config starts
            // at 41.66 degrees.
            Assert.AreEqual(41.66 * Math.PI / 180, BitConverter.ToDouble(t5, 2), 0.001);

            // Mode DIRECTED, then a higher altitude: the simulator climbs.
            rig.SendFrame(Bytes((byte)0xAA, (byte)0x0B, (byte)2));
            // Byte 14 of the 1 Hz frame holds the mode, 2 being the DIRECTED sent just above.
            rig.WaitFrame(f => f[0] == 0xA5 && f[1] == 0x05 && f[14] == 2, "1 Hz in mode DIRECTED");
            // Offset 18 is the altitude float: 2 id bytes plus the latitude and longitude doubles
            // of 8 bytes each.
            float altitude = BitConverter.ToSingle(rig.WaitFrame(f => f[0] == 0xA5 && f[1] == 0x09, "5 Hz"), 18);
            rig.SendFrame(Bytes((byte)0xAA, (byte)0x08, altitude + 500));
            // A rise of more than 30 over the altitude read, toward the target 500 above it, shows
            // that the climb has started.
            rig.WaitFrame(f => f[0] == 0xA5 && f[1] == 0x09 && BitConverter.ToSingle(f, 18) > altitude + 30, "5 Hz climbing");

            // Waypoint (the VAS layout, radians), runway, servo calibration and speed, then their GET_ answers.
            byte[] rwy = Bytes(0.72, -0.015, 300f, 170f);
            rig.SendFrame(Bytes((byte)0xAA, (byte)0x01, (byte)3, 0.7, 0.02, 500f, 1));
            rig.SendFrame(Bytes((byte)0xAA, (byte)0x03).Concat(rwy).ToArray());
            rig.SendFrame(Bytes((byte)0x3A, (byte)0x01, (byte)2, (short)1000, (short)1500, (short)2000, 90f, (byte)1));
            rig.SendFrame(Bytes((byte)0xAA, (byte)0x07, 33f));
            rig.SendFrame(Bytes((byte)0xAA, (byte)0x02, (byte)3));
            rig.SendFrame(Bytes((byte)0xAA, (byte)0x04));
            rig.SendFrame(Bytes((byte)0x3A, (byte)0x02, (byte)2));
            rig.SendFrame(Bytes((byte)0xAA, (byte)0x0A));
            rig.SendFrame(Bytes((byte)0xAA, (byte)0x0C));

            // GET_WP layout: index at byte 2, latitude at 3, longitude at 11, altitude float at 19
            // and the activation flag at 23.
            byte[] wp = rig.WaitFrame(f => f[0] == 0xAA && f[1] == 0x02, "GET_WP");
            Assert.AreEqual(3, wp[2]);
            Assert.AreEqual(0.7, BitConverter.ToDouble(wp, 3), 1e-12);
            Assert.AreEqual(0.02, BitConverter.ToDouble(wp, 11), 1e-12);
            Assert.AreEqual(500f, BitConverter.ToSingle(wp, 19));
            Assert.AreEqual(1, wp[23]);
            CollectionAssert.AreEqual(rwy, rig.WaitFrame(f => f[0] == 0xAA && f[1] == 0x04, "GET_RWY").Skip(2).ToArray());
            CollectionAssert.AreEqual(Bytes((byte)0x3A, (byte)0x02, (byte)2, (short)1000, (short)1500, (short)2000, 90, (byte)1),
                rig.WaitFrame(f => f[0] == 0x3A && f[1] == 0x02, "GET_SERVO_CAL"));
            // GET_DIRECTION answers with the speed set by 0x07 and the altitude set by 0x08
            // earlier in this method.
            byte[] direction = rig.WaitFrame(f => f[0] == 0xAA && f[1] == 0x0A, "GET_DIRECTION");
            Assert.AreEqual(33f, BitConverter.ToSingle(direction, 2));
            Assert.AreEqual(altitude + 500, BitConverter.ToSingle(direction, 6));
            // The gateway's GET_MODE answer carries the sub-id 0x09.
            CollectionAssert.AreEqual(Bytes((byte)0xAA, (byte)0x09, (byte)2), rig.WaitFrame(f => f[0] == 0xAA && f[1] == 0x09, "GET_MODE"));
        }
    }
}
