using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Tests.AP04Gateway
{
    /// <summary>
    /// Runs a program of bin/ as a user would: in its own working folder, on an X server (Xvfb), with a
    /// socat pty pair as the serial cable (the other end is socat's stdin/stdout here, or a second pty
    /// linked as the peer name in the folder) and the modem-line
    /// stand-in (stubs/SerialLines) preloaded. FlightGear.config there starts the simulator stand-in
    /// (bin/FlightGear.exe) on two free UDP ports of 127.0.0.1.
    /// </summary>
    sealed class SerialRig : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "ap04rig-" + Guid.NewGuid().ToString("N"));
        public readonly string SerialLink;
        public string Output { get { lock (output) return output.ToString(); } }

        readonly List<Process> processes = new List<Process>();
        readonly List<byte> serial = new List<byte>();
        readonly StringBuilder output = new StringBuilder();
        readonly string display, preload;
        readonly Process socat;

        public SerialRig(string peer = null)
        {
            Directory.CreateDirectory(Folder);
            SerialLink = Path.Combine(Folder, "serial");

            preload = Path.Combine(Folder, "serial_lines.so");
            Run("gcc", "-shared -fPIC -o " + preload + " " + Path.Combine(Root, "stubs", "SerialLines", "serial_lines.c") + " -ldl").WaitForExit();
            Assert(File.Exists(preload), "gcc could not build the serial-lines stand-in");

            Process xvfb = Run("Xvfb", "-displayfd 1 -nolisten tcp");
            display = ":" + xvfb.StandardOutput.ReadLine();

            socat = Run("socat", "-b 4096 pty,raw,echo=0,link=" + SerialLink + (peer == null ? " stdio" : " pty,raw,echo=0,link=" + Path.Combine(Folder, peer)));
            new Thread(() => ReadSerial(socat.StandardOutput.BaseStream)) { IsBackground = true }.Start();
            for (int i = 0; i < 100 && !File.Exists(SerialLink); i++) Thread.Sleep(100);

            File.WriteAllText(Path.Combine(Folder, "FlightGear.config"), "origin AIR\nexe-path " + Path.Combine(Root, "bin", "FlightGear.exe") +
                "\ntelemetry-port " + FreePort() + "\nautopilot-port " + FreePort() + "\nfg-ip 127.0.0.1\nlat 41.66\nlon -1.0\naltitude 3000\nvc 100\nserial-port " + SerialLink + "\n");
        }

        static int FreePort()
        {
            using (UdpClient probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                return ((IPEndPoint)probe.Client.LocalEndPoint).Port;
        }

        /// <summary>The worktree root: tests/bin/ is two levels below it.</summary>
        public static string Root
        {
            get { return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..")); }
        }

        /// <summary>Starts bin/&lt;program&gt; (or the program at this full path) under mono in the rig's folder.</summary>
        public Process Start(string program)
        {
            Process p = Run("mono", Path.Combine(Root, "bin", program), Folder);
            p.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            p.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            return p;
        }

        Process Run(string file, string args, string folder = null)
        {
            ProcessStartInfo info = new ProcessStartInfo(file, args);
            info.UseShellExecute = false;
            info.RedirectStandardInput = info.RedirectStandardOutput = true;
            info.RedirectStandardError = folder != null;
            info.WorkingDirectory = folder ?? Folder;
            if (display != null) info.EnvironmentVariables["DISPLAY"] = display;
            if (folder != null) info.EnvironmentVariables["LD_PRELOAD"] = preload;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            Process p = Process.Start(info);
            processes.Add(p);
            return p;
        }

        void ReadSerial(Stream stream)
        {
            byte[] buffer = new byte[4096];
            int n;
            while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                lock (serial) serial.AddRange(buffer.Take(n));
        }

        /// <summary>Sends one command on the serial cable: payload, CRC and DLE/ETX framing.</summary>
        public void SendFrame(byte[] payload)
        {
            byte[] crc = BitConverter.GetBytes(Marea.SerialCRC.Calculate(payload, (uint)payload.Length));
            List<byte> frame = new List<byte> { 0x10 };
            foreach (byte b in payload.Concat(crc)) { frame.Add(b); if (b == 0x10) frame.Add(0x10); }
            frame.Add(0x10); frame.Add(0x03);
            Stream input = socat.StandardInput.BaseStream;
            input.Write(frame.ToArray(), 0, frame.Count);
            input.Flush();
        }

        /// <summary>
        /// The frames received so far, unframed, with the CRC checked and removed; badCrc counts
        /// the frames whose CRC did not match.
        /// </summary>
        public List<byte[]> Frames(out int badCrc)
        {
            byte[] data;
            lock (serial) data = serial.ToArray();
            List<byte[]> frames = new List<byte[]>();
            List<byte> current = null;
            bool dle = false;
            badCrc = 0;
            foreach (byte b in data)
            {
                if (current == null) { if (b == 0x10) current = new List<byte>(); continue; }
                if (dle)
                {
                    dle = false;
                    if (b == 0x10) { current.Add(b); continue; }
                    if (b != 0x03) { current = new List<byte> { b }; continue; }
                    byte[] f = current.ToArray();
                    current = null;
                    if (f.Length >= 6 && Marea.SerialCRC.Calculate(f, (uint)f.Length - 4) == BitConverter.ToUInt32(f, f.Length - 4))
                        frames.Add(f.Take(f.Length - 4).ToArray());
                    else
                        badCrc++;
                }
                else if (b == 0x10) dle = true;
                else current.Add(b);
            }
            return frames;
        }

        /// <summary>Polls the frames until one matches, for at most a minute.</summary>
        public byte[] WaitFrame(Func<byte[], bool> match, string what)
        {
            for (int i = 0; i < 600; i++)
            {
                int bad;
                byte[] f = Frames(out bad).LastOrDefault(match);
                if (f != null) return f;
                Thread.Sleep(100);
            }
            throw new TimeoutException("no " + what + " frame on the serial line\n" + Output);
        }

        static void Assert(bool condition, string message)
        {
            if (!condition) throw new InvalidOperationException(message);
        }

        public void Dispose()
        {
            for (int i = processes.Count - 1; i >= 0; i--)
            {
                try { if (!processes[i].HasExited) processes[i].Kill(); processes[i].WaitForExit(5000); } catch (InvalidOperationException) { }
            }
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
