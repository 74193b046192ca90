using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Marea;
using Marea.Coder;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using File = System.IO.File;

namespace Tests
{
    /// <summary>
    /// Marea.exe on the serial links of network.xml, as a user starts it: a socat pty pair stands in
    /// for the cable, each end linked as "serial" into a container's working folder (the same device
    /// name at both ends, as COM1 on two machines), with the modem-line stand-in (stubs/SerialLines)
    /// preloaded.
    /// </summary>
    [TestClass]
    public class SerialLinkTests
    {
        private static string preload;
        private static readonly List<string> folders = new List<string>();

        [ClassCleanup]
        public static void RemoveFolders()
        {
            foreach (string f in folders) Directory.Delete(f, true);
            if (preload != null) File.Delete(preload);
        }

        internal static string Preload()
        {
            if (preload != null) return preload;
            string so = Path.Combine(Path.GetTempPath(), "serial-lines-" + Guid.NewGuid().ToString("N") + ".so");
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "stubs", "SerialLines", "serial_lines.c");
            Process.Start(new ProcessStartInfo("gcc", "-shared -fPIC -o " + so + " " + source + " -ldl") { UseShellExecute = false }).WaitForExit();
            Assert.IsTrue(File.Exists(so), "gcc could not build the serial-lines stand-in");
            return preload = so;
        }

        /// <summary>
        /// A working folder whose startup.xml starts the service and whose network.xml names the
        /// serial link "serial" with these options (none: plain SerialTransport).
        /// </summary>
        private static string SerialFolder(string service, string options)
        {
            string folder = ContainerTests.NewFolder("<startup><service name=\"" + service + "\" start=\"true\"/></startup>");
            File.WriteAllText(Path.Combine(folder, "network.xml"), "<configuration><local type=\"serial\" address=\"serial\" baudRate=\"57600\"" +
                (options == null ? "" : " options=\"" + options + "\"") + "/></configuration>");
            File.WriteAllText(Path.Combine(folder, "run.txt"), "S" + Guid.NewGuid().ToString("N").Substring(0, 8));
            folders.Add(folder);
            return folder;
        }

        /// <summary>
        /// Starts socat and waits for its pty links in the folders; its log (-x: the bytes of each
        /// direction in hex) goes to dump.
        /// </summary>
        private static Process Socat(string arguments, StringBuilder dump, params string[] folders)
        {
            ProcessStartInfo psi = new ProcessStartInfo("socat", arguments);
            psi.UseShellExecute = false;
            psi.RedirectStandardInput = psi.RedirectStandardOutput = psi.RedirectStandardError = true;
            Process socat = Process.Start(psi);
            socat.ErrorDataReceived += (o, e) => { lock (dump) dump.AppendLine(e.Data); };
            socat.BeginErrorReadLine();
            Assert.IsTrue(Probe.WaitFor(() => folders.All(f => File.Exists(Path.Combine(f, "serial")))), "socat made no pty");
            return socat;
        }

        /// <summary>
        /// The bytes that come out of the other end of the pty (socat's stdout), as they come.
        /// </summary>
        private static List<byte> Wire(Process socat)
        {
            List<byte> wire = new List<byte>();
            new Thread(() =>
            {
                int b;
                while ((b = socat.StandardOutput.BaseStream.ReadByte()) >= 0) lock (wire) wire.Add((byte)b);
            }) { IsBackground = true }.Start();
            return wire;
        }

        private static void Write(Process socat, params byte[][] frames)
        {
            Stream input = socat.StandardInput.BaseStream;
            foreach (byte[] f in frames) input.Write(f, 0, f.Length);
            input.Flush();
        }

        private static Process StartMarea(string folder)
        {
            Environment.SetEnvironmentVariable("LD_PRELOAD", Preload());
            try { return ContainerTests.StartMarea(folder); }
            finally { Environment.SetEnvironmentVariable("LD_PRELOAD", null); }
        }

        /// <summary>
        /// The DLE/ETX frames in the bytes, unescaped; bad counts those whose CRC does not match.
        /// </summary>
        private static List<byte[]> Frames(IEnumerable<byte> data, out int bad)
        {
            List<byte[]> frames = new List<byte[]>();
            List<byte> current = null;
            bool dle = false;
            bad = 0;
            foreach (byte b in data)
            {
                if (current == null) { if (b == 0x10) current = new List<byte>(); continue; }
                if (dle)
                {
                    dle = false;
                    if (b == 0x10) current.Add(b);
                    else if (b != 0x03) current = null;
                    else
                    {
                        byte[] f = current.ToArray();
                        current = null;
                        if (f.Length >= 6 && SerialCRC.Calculate(f, (uint)f.Length - 4) == BitConverter.ToUInt32(f, f.Length - 4)) frames.Add(f);
                        else bad++;
                    }
                }
                else if (b == 0x10) dle = true;
                else current.Add(b);
            }
            return frames;
        }

        private static byte[] Frame(byte[] payload, uint crcFlip)
        {
            byte[] crc = BitConverter.GetBytes(SerialCRC.Calculate(payload, (uint)payload.Length) ^ crcFlip);
            List<byte> frame = new List<byte> { 0x10 };
            foreach (byte b in payload.Concat(crc)) { frame.Add(b); if (b == 0x10) frame.Add(0x10); }
            frame.Add(0x10);
            frame.Add(0x03);
            return frame.ToArray();
        }

        /// <summary>
        /// Runs Talker and Listener (tests/Marea/NetworkProbes.cs) in two containers joined only by
        /// serial links with these options; returns what Listener heard, and socat's log in dump.
        /// </summary>
        private static string TalkOverSerial(string talkerOptions, string listenerOptions, StringBuilder dump)
        {
            string talker = SerialFolder("Talker", talkerOptions), listener = SerialFolder("Listener", listenerOptions);
            File.Copy(Path.Combine(talker, "run.txt"), Path.Combine(listener, "run.txt"), true);
            File.WriteAllBytes(Path.Combine(talker, "map.bin"), new byte[10]);
            Process socat = Socat("-x pty,raw,echo=0,link=" + Path.Combine(talker, "serial") + " pty,raw,echo=0,link=" + Path.Combine(listener, "serial"), dump, talker, listener);
            Process a = StartMarea(talker), b = StartMarea(listener);
            string heard = Path.Combine(listener, "heard.log");
            try
            {
                Assert.IsTrue(Probe.WaitFor(() => File.Exists(heard) && File.ReadAllText(heard).Contains("level ") && File.ReadAllText(heard).Contains("alarm tick")),
                    "heard: " + (File.Exists(heard) ? File.ReadAllText(heard) : "nothing"));
            }
            finally
            {
                ContainerTests.Finish(b, "q\n");
                ContainerTests.Finish(a, "q\n");
                socat.Kill();
            }
            return File.ReadAllText(heard);
        }

        [TestMethod]
        public void TwoContainersOnASerialLinkShareAVariableAndAnEvent()
        {
            string heard = TalkOverSerial(null, null, new StringBuilder());
            StringAssert.Contains(heard, "level ");
            StringAssert.Contains(heard, "alarm tick");
        }

        [TestMethod]
        public void Ap04CpuLinkCarriesFramedPacketsToAndFromTheRelay()
        {
            string folder = SerialFolder("CpuProbe", "ap04cpu");
            Process socat = Socat("-b 4096 pty,raw,echo=0,link=" + Path.Combine(folder, "serial") + " stdio", new StringBuilder(), folder);
            List<byte> wire = Wire(socat);
            Process marea = StartMarea(folder);
            string cpu = Path.Combine(folder, "cpu.log");
            int bad = 0;
            List<byte[]> frames = null;
            try
            {
                // CpuProbe's Guidance SET_IAS 10 20 10, escaped and with its CRC.
                Assert.IsTrue(Probe.WaitFor(() => { lock (wire) frames = Frames(wire, out bad); return frames.Count > 0; }), "no frame from the container");
                Write(socat, Frame(new byte[] { 0xA0, 0x05, 0x10, 0x41 }, 0), Frame(new byte[] { 0xA0, 0x02, 0x55 }, 1), Frame(new byte[] { 0xA0, 0x01, 0x66 }, 0));
                Assert.IsTrue(Probe.WaitFor(() => File.Exists(cpu) && File.ReadAllLines(cpu).Length >= 2), "cpu.log: " + (File.Exists(cpu) ? File.ReadAllText(cpu) : "nothing"));
            }
            finally
            {
                ContainerTests.Finish(marea, "q\n");
                socat.Kill();
            }
            Assert.AreEqual(0, bad);
            CollectionAssert.AreEqual(new byte[] { 0xAA, 0x07, 0x10, 0x20, 0x10 }, frames[0].Take(frames[0].Length - 4).ToArray());
            Assert.AreEqual("LowLevelTMCTC SYSTEM 10-41\nLowLevelTMCTC ACK 66\n", File.ReadAllText(cpu));
            StringAssert.Contains(File.ReadAllText(Path.Combine(folder, "marea.log")), "Wrong CRC");
        }

        [TestMethod]
        public void RadioLinkCarriesContainerMessagesInMareaMessageFrames()
        {
            StringBuilder dump = new StringBuilder();
            string heard = TalkOverSerial("ap04rf", "gcs02rf", dump);
            StringAssert.Contains(heard, "alarm tick");
            // The hex lines of socat's log; a "> date length=..." line comes before each.
            string hex;
            lock (dump) hex = string.Concat(dump.ToString().Split('\n').Where(l => l.StartsWith(" ")));
            byte[] wire = hex.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(h => Convert.ToByte(h, 16)).ToArray();
            int bad;
            List<byte[]> frames = Frames(wire, out bad);
            Assert.IsTrue(frames.Count > 0);
            Assert.IsTrue(frames.All(f => f[0] == 0xC9 && f[1] == 0xD2), "a frame that is not a fast MareaMessage");
        }

        /// <summary>
        /// A plain serial link's frame: magic 0xab (0x12 and a sequence byte for a safe one), length,
        /// CRC of what follows the magic with the CRC field zero, message (none: an acknowledgement).
        /// </summary>
        private static byte[] SerialFrame(object message, int sequence)
        {
            byte[] payload = message == null ? new byte[0] : MareaCoder.Serialize(message);
            int header = sequence < 0 ? 7 : 8;
            byte[] f = new byte[header + payload.Length];
            f[0] = (byte)(sequence < 0 ? 0xab : 0x12);
            BitConverter.GetBytes((ushort)payload.Length).CopyTo(f, 1);
            if (sequence >= 0) f[7] = (byte)sequence;
            payload.CopyTo(f, header);
            BitConverter.GetBytes(SerialCRC.Calculate(f.Skip(1).ToArray(), (uint)f.Length - 1)).CopyTo(f, 3);
            return f;
        }

        /// <summary>
        /// The safe frames among the plain serial link's frames: (sequence, message or null).
        /// </summary>
        private static List<KeyValuePair<int, object>> SafeFrames(List<byte> data)
        {
            byte[] wire;
            lock (data) wire = data.ToArray();
            List<KeyValuePair<int, object>> frames = new List<KeyValuePair<int, object>>();
            for (int i = 0; i + 8 <= wire.Length; )
            {
                int size = wire[i] == 0x12 ? 8 : 7, length = BitConverter.ToUInt16(wire, i + 1);
                if (i + size + length > wire.Length) break;
                if (size == 8)
                    frames.Add(new KeyValuePair<int, object>(wire[i + 7], length == 0 ? null : MareaCoder.Deserialize(wire.Skip(i + 8).Take(length).ToArray())));
                i += size + length;
            }
            return frames;
        }

        [TestMethod]
        public void SafeFramesAreAcknowledgedAndRepeatedUntilAcknowledged()
        {
            string folder = SerialFolder("Listener", null);
            string prefix = File.ReadAllText(Path.Combine(folder, "run.txt")), heard = Path.Combine(folder, "heard.log");
            Process socat = Socat("-b 4096 pty,raw,echo=0,link=" + Path.Combine(folder, "serial") + " stdio", new StringBuilder(), folder);
            List<byte> wire = Wire(socat);
            Process marea = StartMarea(folder);
            try
            {
                Assert.IsTrue(Probe.WaitFor(() => { lock (wire) return wire.Count > 0; }), "no frame from the container");
                // A publisher on the peer: Listener's Subscribe goes to its control address as a
                // safe frame, and comes again with the same sequence while it is not acknowledged.
                Write(socat, SerialFrame(new Publish(prefix + ".level", Primitive.Variable, new SerialTransportAddress("serial", true)), -1));
                int sequence = -1;
                Assert.IsTrue(Probe.WaitFor(() =>
                {
                    IGrouping<int, KeyValuePair<int, object>> repeated = SafeFrames(wire).Where(f => f.Value is Subscribe).GroupBy(f => f.Key).FirstOrDefault(g => g.Count() > 1);
                    if (repeated != null) sequence = repeated.Key;
                    return repeated != null;
                }), "no repeated Subscribe");
                Write(socat, SerialFrame(null, sequence));
                // A safe frame of the peer is acknowledged each time it comes, and handed on.
                byte[] data = SerialFrame(new SlowData(prefix + ".level", 7, Primitive.Variable), 200);
                Write(socat, data, data);
                Assert.IsTrue(Probe.WaitFor(() => SafeFrames(wire).Count(f => f.Key == 200 && f.Value == null) == 2), "no acknowledgements");
                Assert.IsTrue(Probe.WaitFor(() => File.Exists(heard) && File.ReadAllText(heard).Contains("level 7")), "the variable did not reach Listener");
            }
            finally
            {
                ContainerTests.Finish(marea, "q\n");
                socat.Kill();
            }
        }
    
        /// <summary>
        /// Marea.exe in a private mount namespace (unshare; with "-n" also a network of its own,
        /// whose loopback it brings up) in which the folder's pty end stands at the device name.
        /// </summary>
        private static Process StartUnshared(string folder, string device, string flags, int port)
        {
            ProcessStartInfo psi = new ProcessStartInfo("unshare", flags + " sh -c \"" + (flags.Contains("n") ? "ip link set lo up && " : "") +
                "mount --bind serial " + device + " && exec env LD_PRELOAD=" + Preload() + " mono '" + typeof(ServiceContainer).Assembly.Location + "'\"");
            psi.WorkingDirectory = folder;
            psi.UseShellExecute = false;
            psi.RedirectStandardInput = psi.RedirectStandardOutput = true;
            psi.EnvironmentVariables["MAREA_BROADCAST_PORT"] = port.ToString();
            return Process.Start(psi);
        }

        /// <summary>
        /// Gateway mode: A is on the IP link only; B (in a network of its own) reaches the others only
        /// through a serial link to G, the gateway between the IP link and that serial link (B runs
        /// the gateway too, the other end of the serial link). Talker and Listener in A and in B: each
        /// Listener hears the Talker of the other container and gets its function's value.
        /// Both gateways name the serial device alike, a /dev/ttyUSB name, the kind of name a serial
        /// link must have (SerialPort.GetPortNames) to be available.
        /// </summary>
        [TestMethod]
        public void GatewayRelaysBetweenAnIpLinkAndASerialLink()
        {
            string run = Guid.NewGuid().ToString("N").Substring(0, 8), device;
            do device = "/dev/ttyUSB" + new Random().Next(40000, 60000); while (File.Exists(device));
            string both = "<service name=\"Talker\" start=\"true\"/><service name=\"Listener\" start=\"true\"/></startup>";
            string a = ContainerTests.NewFolder("<startup>" + both), g = ContainerTests.NewFolder("<startup><gateway set=\"yes\"/></startup>"),
                b = ContainerTests.NewFolder("<startup><gateway set=\"yes\"/>" + both);
            folders.AddRange(new[] { a, g, b });
            File.WriteAllText(Path.Combine(a, "run.txt"), "A" + run + "\nB" + run + "\n");
            File.WriteAllText(Path.Combine(b, "run.txt"), "B" + run + "\nA" + run + "\n");
            foreach (string f in new[] { g, b })
                File.WriteAllText(Path.Combine(f, "network.xml"), "<configuration><local type=\"ip\" address=\"127.0.0.1\" multicast=\"yes\"/>" +
                    "<remote type=\"serial\" address=\"" + device + "\" baudRate=\"57600\"/></configuration>");
            Process socat = Socat("pty,raw,echo=0,link=" + Path.Combine(g, "serial") + " pty,raw,echo=0,link=" + Path.Combine(b, "serial"), new StringBuilder(), g, b);
            File.WriteAllText(device, "");
            List<Process> marea = new List<Process>();
            Func<string, string> heard = f => File.Exists(Path.Combine(f, "heard.log")) ? File.ReadAllText(Path.Combine(f, "heard.log")) : "";
            Func<bool> done = () => new[] { a, b }.All(f => heard(f).Contains("level ") && heard(f).Contains("alarm tick") && heard(f).Contains("next 42"));
            try
            {
                int port = ContainerTests.FreePort();
                marea.Add(StartUnshared(g, device, "-m", port));
                marea.Add(StartUnshared(b, device, "-mn", ContainerTests.FreePort()));
                marea.Add(ContainerTests.StartMarea(a, port));
                for (int i = 0; i < 5 && !done(); i++) Probe.WaitFor(done);
                Assert.IsTrue(done(), "A heard: " + heard(a) + "; B heard: " + heard(b));
                // The three quit together; the gateway between them, too, ends with exit 0.
                foreach (Process p in marea) p.StandardOutput.ReadToEndAsync();
                foreach (Process p in marea) p.StandardInput.Write("q\n");
                foreach (Process p in marea)
                    Assert.IsTrue(p.WaitForExit(120000) && p.ExitCode == 0, p.StartInfo.WorkingDirectory + (p.HasExited ? " exit " + p.ExitCode : " runs"));
            }
            finally
            {
                foreach (Process p in marea) if (!p.HasExited) p.Kill();
                socat.Kill();
                File.Delete(device);
            }
        }
    }
}
