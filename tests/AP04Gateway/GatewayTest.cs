using System;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests.AP04Gateway
{
    [TestClass]
    public class GatewayTest
    {
        /// <summary>
        /// The simulator's telemetry line, fields 0-27: roll -10, pitch 5, yaw 90 deg; accelerations
        /// 0.1 0.2 9.8; rates -10 0 1 deg/s; controls; time 12.5 s; lat 41.6, lon -0.9, alt 300; velocity
        /// 10 0 0; IAS 50, TAS 52; wind 1 2 0; autopilot mode 0; altitude above ground 0.
        /// </summary>
        internal const string Telemetry = "-10\t5\t90\t0.1\t0.2\t9.8\t-10\t0\t1\t0\t0\t0\t0\t0\t12.5\t41.6\t-0.9\t300\t10\t0\t0\t50\t52\t1\t2\t0\t0\t0\n";

        internal static byte[] Bytes(params object[] values)
        {
            return values.SelectMany(v => v is byte ? new[] { (byte)v } : v is int ? BitConverter.GetBytes((int)v) :
                v is short ? BitConverter.GetBytes((short)v) : v is float ? BitConverter.GetBytes((float)v) : BitConverter.GetBytes((double)v)).ToArray();
        }

        /// <summary>
        /// Job 1: AP04_Gateway.exe between the simulator (UDP) and the serial line (pty): telemetry
        /// frames at 20, 5 and 1 Hz with valid CRC, commands reaching the simulator or answered.
        /// </summary>
        [TestMethod]
        public void GatewayBridgesSimulatorAndSerialLine()
        {
            using (SerialRig rig = new SerialRig())
            {
                rig.WriteConfig("/bin/true");
                rig.Telemetry = Telemetry;
                rig.Start("AP04_Gateway.exe");
                Check(rig);
            }
        }

        internal static void Check(SerialRig rig)
        {
            byte[] t1 = rig.WaitFrame(f => f[0] == 0xA5 && f[1] == 0x05 && BitConverter.ToInt32(f, 15) == 12500, "1 Hz");
            byte[] t5 = rig.WaitFrame(f => f[0] == 0xA5 && f[1] == 0x09 && BitConverter.ToInt32(f, 46) == 12500, "5 Hz");
            byte[] t20 = rig.WaitFrame(f => f[0] == 0xA5 && f[1] == 0x0D && BitConverter.ToInt32(f, 78) == 12500, "20 Hz");
            int badCrc;
            var frames = rig.Frames(out badCrc);
            Assert.AreEqual(0, badCrc);
            int n20 = frames.Count(f => f[1] == 0x0D), n5 = frames.Count(f => f[1] == 0x09), n1 = frames.Count(f => f[1] == 0x05);
            Assert.IsTrue(n20 > n5 && n5 > n1, "20 Hz " + n20 + ", 5 Hz " + n5 + ", 1 Hz " + n1);
            Assert.AreEqual(-10 * Math.PI / 180, BitConverter.ToSingle(t20, 2), 1e-5);
            Assert.AreEqual(0.1f, BitConverter.ToSingle(t20, 14));
            Assert.AreEqual(-10 * Math.PI / 180, BitConverter.ToSingle(t20, 26), 1e-5);
            Assert.AreEqual(41.6, BitConverter.ToDouble(t5, 2));
            Assert.AreEqual(50f, BitConverter.ToSingle(t5, 34));
            Assert.AreEqual(1f, BitConverter.ToSingle(t1, 2));

            // Mode DIRECTED, then altitude and speed: autopilot lines to the simulator.
            rig.SendFrame(Bytes((byte)0xAA, (byte)0x0B, (byte)2));
            rig.WaitAutopilot(l => l[0] == "true-heading-hold" && l[5] == "300", "in DIRECTED mode at the current altitude");
            rig.SendFrame(Bytes((byte)0xAA, (byte)0x08, 750f));
            rig.SendFrame(Bytes((byte)0xAA, (byte)0x07, 33f));
            rig.WaitAutopilot(l => l[0] == "true-heading-hold" && l[5] == "750" && l[8] == "33", "holding 750 at 33");
            rig.WaitFrame(f => f[0] == 0xA5 && f[1] == 0x05 && f[14] == 2, "1 Hz in mode DIRECTED");

            // Waypoint (the VAS layout, radians), runway and servo calibration, then their GET_ answers.
            byte[] rwy = Bytes(0.72, -0.015, 300f, 170f);
            rig.SendFrame(Bytes((byte)0xAA, (byte)0x01, (byte)3, 0.7, 0.02, 500f, 1));
            rig.SendFrame(Bytes((byte)0xAA, (byte)0x03).Concat(rwy).ToArray());
            rig.SendFrame(Bytes((byte)0x3A, (byte)0x01, (byte)2, (short)1000, (short)1500, (short)2000, 90f, (byte)1));
            rig.SendFrame(Bytes((byte)0xAA, (byte)0x02, (byte)3));
            rig.SendFrame(Bytes((byte)0xAA, (byte)0x04));
            rig.SendFrame(Bytes((byte)0x3A, (byte)0x02, (byte)2));
            rig.SendFrame(Bytes((byte)0xAA, (byte)0x0A));
            rig.SendFrame(Bytes((byte)0xAA, (byte)0x0C));

            byte[] wp = rig.WaitFrame(f => f[0] == 0xAA && f[1] == 0x02, "GET_WP");
            Assert.AreEqual(3, wp[2]);
            Assert.AreEqual(0.7, BitConverter.ToDouble(wp, 3), 1e-12);
            Assert.AreEqual(0.02, BitConverter.ToDouble(wp, 11), 1e-12);
            Assert.AreEqual(500f, BitConverter.ToSingle(wp, 19));
            Assert.AreEqual(1, wp[23]);
            CollectionAssert.AreEqual(rwy, rig.WaitFrame(f => f[0] == 0xAA && f[1] == 0x04, "GET_RWY").Skip(2).ToArray());
            CollectionAssert.AreEqual(Bytes((byte)0x3A, (byte)0x02, (byte)2, (short)1000, (short)1500, (short)2000, 90, (byte)1),
                rig.WaitFrame(f => f[0] == 0x3A && f[1] == 0x02, "GET_SERVO_CAL"));
            CollectionAssert.AreEqual(Bytes((byte)0xAA, (byte)0x0A, 33f, 750f, 90f), rig.WaitFrame(f => f[0] == 0xAA && f[1] == 0x0A, "GET_DIRECTION"));
            // The gateway's GET_MODE answer carries the sub-id 0x09.
            CollectionAssert.AreEqual(Bytes((byte)0xAA, (byte)0x09, (byte)2), rig.WaitFrame(f => f[0] == 0xAA && f[1] == 0x09, "GET_MODE"));
        }
    }
}
