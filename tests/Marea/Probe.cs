using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using File = System.IO.File;
using System.Threading;
using Marea;

namespace Tests
{
    /// <summary>
    /// A small service to observe the container with: it declares the variables, events and
    /// functions it is given, records what reaches it and answers calls through OnCall.
    /// </summary>
    public class Probe : IService
    {
        public readonly string Name;
        public string[] Variables = new string[0];
        public string[] Events = new string[0];
        public string[] Functions = new string[0];
        public Func<string, object[], object> OnCall = (name, parameters) => null;

        /// <summary>
        /// (name, value) of every variable change and event that reached the probe.
        /// </summary>
        public readonly ConcurrentQueue<KeyValuePair<string, object>> Received = new ConcurrentQueue<KeyValuePair<string, object>>();

        public Probe(string name)
        {
            Name = name;
        }

        public virtual bool Start(IServiceContainer container)
        {
            container.RegisterService(this);
            return true;
        }

        public virtual bool Stop(IServiceContainer container)
        {
            container.UnregisterService(this);
            return true;
        }

        public virtual void VariableChanged(string id, object value)
        {
            Received.Enqueue(new KeyValuePair<string, object>(id, value));
        }

        public virtual void EventFired(string id, object value)
        {
            Received.Enqueue(new KeyValuePair<string, object>(id, value));
        }

        public object FunctionCall(string id, object[] parameters)
        {
            return OnCall(id, parameters);
        }

        public ServiceDescription GetDescription()
        {
            ServiceDescription d = new ServiceDescription();
            d.Name = Name;
            d.Variables = Array.ConvertAll(Variables, n => new VariableDescription { Name = n, Type = "System.Object" });
            d.Events = Array.ConvertAll(Events, n => new EventDescription { Name = n, Type = "System.Object" });
            d.Functions = Array.ConvertAll(Functions, n => new FunctionDescription { Name = n, ReturnType = "System.Object" });
            return d;
        }

        /// <summary>
        /// Polls until the condition holds, for at most 20 s.
        /// </summary>
        public static bool WaitFor(Func<bool> condition)
        {
            DateTime limit = DateTime.UtcNow.AddSeconds(20);
            while (!condition())
            {
                if (DateTime.UtcNow > limit) return false;
                Thread.Sleep(20);
            }
            return true;
        }
    }

    /// <summary>
    /// The probe Marea.exe loads from startup.xml (class Tests.StartProbe in assembly Tests): it
    /// notes its start and stop in probe.log in the working folder.
    /// </summary>
    public class StartProbe : Probe
    {
        public StartProbe() : base("StartProbe")
        {
            Variables = new[] { "StartProbe.level" };
        }

        public override bool Start(IServiceContainer container)
        {
            File.AppendAllText("probe.log", "start\n");
            return base.Start(container);
        }

        public override bool Stop(IServiceContainer container)
        {
            File.AppendAllText("probe.log", "stop\n");
            return base.Stop(container);
        }
    }
}
