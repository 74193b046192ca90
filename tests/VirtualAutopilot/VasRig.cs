using System;
using System.Collections.Generic;
using System.IO;
using File = System.IO.File;
using System.Linq;
using System.Windows.Forms;
using Marea;
using USAL;
using VirtualAutopilot;
using VirtualAutopilotInterface;

namespace Tests.VirtualAutopilot
{
    /// <summary>
    /// VirtualAutopilotService (020) started in the test container as ServicesManager starts it, with
    /// ApProperties.xml naming the back end under test, and a ground probe that hears what it publishes.
    /// Its inputs (names prefixed with the ident of the shipped VASSettings.xml) reach it as the
    /// container dispatches them, one at a time and in order.
    /// </summary>
    sealed class VasRig : IDisposable
    {
        public const string Ident = "ECEPL";
        public readonly ServiceContainer Container = TestContainer.Get();
        public readonly VirtualAutopilotService Service = new VirtualAutopilotService();
        public readonly Probe Ground = new Probe("VasGround");

        /// <summary>
        /// Writes ApProperties.xml naming the model, then starts the probe and the service.
        /// </summary>
        public VasRig(int model, string script = "")
        {
            WriteSettings(model, script);
            Ground.Start(Container);
            foreach (string n in new[] { "vasstate", "uavposition", "uavangles", "airspeed", "windestimated", "CurrentWaypoint", "MainRwy" })
                Container.SubscribeVariable(Ident + "." + n, Ground);
            Service.Start(Container);
        }

        /// <summary>
        /// Writes ApProperties.xml where the service reads it: ..\VAS\VirtualAutopilotLayer\XMLConfig\ beside
        /// the assembly's folder (the same file for Marea.exe run from this folder).
        /// </summary>
        public static void WriteSettings(int model, string script)
        {
            string dir = Path.Combine(Path.GetDirectoryName(typeof(VirtualAutopilotService).Assembly.Location), "..", "VAS", "VirtualAutopilotLayer", "XMLConfig");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "ApProperties.xml"), "<ApProperties>" +
                "<property><key>model</key><value>" + model + "</value></property>" +
                "<property><key>queue_length</key><value>3</value></property>" +
                "<property><key>address</key><value>127.0.0.1</value></property>" +
                "<property><key>script</key><value>" + script + "</value></property>" +
                "<property><key>origin_lat</key><value>41.5</value></property>" +
                "<property><key>origin_lon</key><value>1.9</value></property></ApProperties>");
        }

        public void Set(string name, object value)
        {
            Service.VariableChanged(Ident + "." + name, value);
        }

        public void State(VasStateType state)
        {
            Set("ChangeVasState", new VasStates(state));
        }

        /// <summary>
        /// Fires newWp with a flight-plan waypoint (leg and stage set) at lat, lon degrees.
        /// </summary>
        public static Waypoint Wp(int id, double lat, double lon, float alt = 3000, float speed = 100)
        {
            return new Waypoint(new id_wp(id, "L1", "S1"), lat * Math.PI / 180, lon * Math.PI / 180, alt, speed);
        }

        public void Fire(Waypoint wp)
        {
            Service.EventFired(Ident + ".newWp", wp);
        }

        /// <summary>
        /// True once the VAS has published this variable with a value the test accepts (20 s at most).
        /// </summary>
        public bool Heard<T>(string name, Func<T, bool> test)
        {
            return Probe.WaitFor(() => Ground.Received.Any(r => r.Key == Ident + "." + name && r.Value is T && test((T)r.Value)));
        }

        public bool HeardState(VasStateType state)
        {
            return Heard<VasStates>("vasstate", s => s.GetVasStateType() == state);
        }

        /// <summary>
        /// The waypoint buttons painted in the console's queue of this name (Application.OpenForms holds
        /// the shown console), read on the console's thread.
        /// </summary>
        public static int Painted(string queue)
        {
            Form console = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is VasConsolev1);
            if (console == null) return -1;
            int n = 0;
            console.Invoke((MethodInvoker)(() =>
            {
                Control q = All(console).First(c => (c is UC_GenericQueue && ((UC_GenericQueue)c)._QueueName == queue) ||
                    (c is UC_Vasqueue && ((UC_Vasqueue)c)._QueueName == queue));
                n = All(q).Count(c => c is Button && c.Parent.Name == "panel_queue" && c.BackColor != System.Drawing.Color.White);
            }));
            return n;
        }

        static IEnumerable<Control> All(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (Control d in All(child)) yield return d;
            }
        }

        /// <summary>
        /// Clears the VAS queues (clearWps) and stops the service and the probe.
        /// </summary>
        public void Dispose()
        {
            try { Set("clearWps", 1); }
            finally
            {
                Service.Stop(Container);
                Ground.Stop(Container);
            }
        }
    }
}
