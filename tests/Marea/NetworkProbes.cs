using System;
using System.IO;
using System.Threading;
using Marea;
using File = System.IO.File;

namespace Tests
{
    /// <summary>
    /// Loaded by Marea.exe from startup.xml in a working folder whose run.txt holds a name
    /// prefix (its first line): publishes "prefix.level" (changed every 300 ms), "prefix.alarm" (fired every 300 ms),
    /// the function "prefix.next" (returns its argument plus one) and the file "prefix.map"
    /// (map.bin of the working folder, if there is one; updated every 300 ms, noted in updated.txt,
    /// if update.txt is there too; unpublished when the service stops).
    /// </summary>
    public class Talker : Probe
    {
        private Timer timer;
        private int count;
        private FileId map;

        public Talker() : base("Talker")
        {
            string prefix = File.ReadAllLines("run.txt")[0].Trim();
            Variables = new[] { prefix + ".level" };
            Events = new[] { prefix + ".alarm" };
            Functions = new[] { prefix + ".next" };
            OnCall = (id, p) => (int)p[0] + 1;
        }

        public override bool Start(IServiceContainer container)
        {
            base.Start(container);
            if (File.Exists("map.bin")) map = container.PublishFile(Variables[0].Replace(".level", ".map"), Path.GetFullPath("map.bin"), this);
            timer = new Timer(o =>
            {
                container.VariableChange(Variables[0], ++count);
                container.EventFired(Events[0], "tick");
                if (map == null || !File.Exists("update.txt")) return;
                container.UpdateFile(map, Path.GetFullPath("map.bin"));
                File.WriteAllText("updated.txt", count.ToString());
            }, null, 0, 300);
            return true;
        }

        public override bool Stop(IServiceContainer container)
        {
            timer.Dispose();
            if (map != null) container.UnpublishFile(map);
            return base.Stop(container);
        }
    }

    /// <summary>
    /// The other end of Talker (the prefix in the last line of run.txt): subscribes its variable and event, calls its
    /// function until it answers and fetches its file into received.bin; notes in heard.log the
    /// first of each ("level", "alarm tick", "next 42", "map", "update" when the file is updated).
    /// </summary>
    public class Listener : Probe
    {
        private string prefix;
        private volatile bool running;

        public Listener() : base("Listener")
        {
            string[] lines = File.ReadAllLines("run.txt");
            prefix = lines[lines.Length - 1].Trim();
        }

        private void Note(string line)
        {
            lock (this)
            {
                string log = File.Exists("heard.log") ? File.ReadAllText("heard.log") : "";
                if (!log.Contains(line.Split(' ')[0])) File.AppendAllText("heard.log", line + "\n");
            }
        }

        public override bool Start(IServiceContainer container)
        {
            base.Start(container);
            running = true;
            container.SubscribeVariable(prefix + ".level", this);
            container.SubscribeEvent(prefix + ".alarm", this);
            FileId file = container.GetFile(prefix + ".map", Path.GetFullPath("received.bin"));
            file.OnCompletion += f => Note("map");
            file.OnUpdateAvailable += f => Note("update");
            new Thread(() =>
            {
                while (running)
                {
                    object r = container.CallFunctionT(prefix + ".next", this, 41);
                    if (r is int)
                    {
                        Note("next " + r);
                        return;
                    }
                    Thread.Sleep(300);
                }
            }) { IsBackground = true }.Start();
            return true;
        }

        public override bool Stop(IServiceContainer container)
        {
            running = false;
            return base.Stop(container);
        }

        public override void VariableChanged(string id, object value)
        {
            Note("level " + value);
        }

        public override void EventFired(string id, object value)
        {
            Note("alarm " + value);
        }
    }
}

namespace Tests
{
    /// <summary>
    /// A service that does nothing, named "Idle-" + run.txt, for another node to start and stop.
    /// </summary>
    public class Idle : Probe
    {
        public Idle() : base("Idle-" + File.ReadAllText("run.txt").Trim()) { }
    }

    /// <summary>
    /// Manages the node that runs Idle through its NodeManager: stops the NodeManager of its own
    /// node (so that the calls go to the other node), then lists, starts, asks about, describes and
    /// stops Idle there, noting each answer in managed.log.
    /// </summary>
    public class Manager : Probe
    {
        public Manager() : base("Manager") { }

        public override bool Start(IServiceContainer container)
        {
            base.Start(container);
            string idle = "Idle-" + File.ReadAllText("run.txt").Trim();
            new Thread(() =>
            {
                container.StopService("NodeManager");
                while (!(container.CallFunctionT("ListServices", this) is string[] list && Array.IndexOf(list, idle) >= 0))
                    Thread.Sleep(300);
                File.AppendAllText("managed.log", "listed\n");
                File.AppendAllText("managed.log", "start " + container.CallFunctionT("StartService", this, idle) + "\n");
                File.AppendAllText("managed.log", "started " + container.CallFunctionT("IsStarted", this, idle) + "\n");
                ServiceDescription d = container.CallFunctionT("GetServiceDescription", this, idle) as ServiceDescription;
                File.AppendAllText("managed.log", "described " + (d == null ? null : d.Name) + "\n");
                File.AppendAllText("managed.log", "stop " + container.CallFunctionT("StopService", this, idle) + "\n");
                File.AppendAllText("managed.log", "started " + container.CallFunctionT("IsStarted", this, idle) + "\n");
            }) { IsBackground = true }.Start();
            return true;
        }
    }
}
