using System;
using System.IO;
using System.Threading;
using Marea;
using Marea.Proprietary.AP04GCS02;
using File = System.IO.File;

namespace Tests
{
    /// <summary>
    /// Loaded by Marea.exe from startup.xml next to an ap04cpu link: notes in cpu.log each packet
    /// AP04Relay hands on from the CPU ("LowLevelTMCTC SYSTEM 10-41"), and at start hands the relay
    /// one packet for the CPU (Guidance SET_IAS, data 10 20 10).
    /// </summary>
    public class CpuProbe : Probe
    {
        public CpuProbe() : base("CpuProbe")
        {
        }

        public override bool Start(IServiceContainer container)
        {
            base.Start(container);
            AP04Relay relay = AP04Relay.GetInstance();
            new Thread(() =>
            {
                while (true)
                {
                    Packet p = relay.ReceivePacketFromCPU();
                    object type = p.GetType().GetField("type").GetValue(p);
                    File.AppendAllText("cpu.log", p.GetType().Name + " " + type + " " + BitConverter.ToString(p.data) + "\n");
                }
            }) { IsBackground = true }.Start();
            Guidance g = new Guidance();
            g.SetType(GuidancePacket.SET_IAS);
            g.data = new byte[] { 0x10, 0x20, 0x10 };
            relay.SendPacketToCPU(g);
            return true;
        }
    }
}
