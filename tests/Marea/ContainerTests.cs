/*
 * Tests the service container in two ways. The first starts Marea.exe under mono in a new
 * temporary folder with a given startup.xml, a loopback network.xml and scripted console input,
 * then reads its console output and log files. The second works in this process against the shared
 * container from TestContainer.Get, where Probe services publish, subscribe and provide functions.
 * The in-process tests build names with Unique so tests sharing that container do not see each
 * other's variables, events, functions or files. Each of these tests removes its subscriptions and
 * stops its probes in finally. Other tests drive InTransfer and VariablesManager directly to check
 * paths that run concurrently.
 */
using System;
using System.Diagnostics;
using System.IO;
using File = System.IO.File;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Marea;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    /// <summary>
    /// The service container (017) as Program.Main runs it (Marea.exe in a working folder with
    /// scripted console input) and, in this process, with probe services in TestContainer.
    /// </summary>
    [TestClass]
    public class ContainerTests
    {
        /// <summary>
        /// A new working folder for Marea.exe with this startup.xml and a network.xml naming
        /// 127.0.0.1.
        /// </summary>
        internal static string NewFolder(string startup)
        {
            // The folder is named with a new GUID under the temp path, so separate runs do not
            // share startup.xml, logs or out.txt.
            string folder = Path.Combine(Path.GetTempPath(), "marea-run-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "startup.xml"), startup);
            // Binds the node to the loopback address, with the multicast attribute set to yes.
            File.WriteAllText(Path.Combine(folder, "network.xml"), "<configuration><local type=\"ip\" address=\"127.0.0.1\" multicast=\"yes\"/></configuration>");
            return folder;
        }

        /// <summary>
        /// A UDP port free on this machine, for containers to broadcast on by themselves.
        /// </summary>
        internal static int FreePort()
        {
            using (Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                // Binding to port 0 lets the operating system pick a free UDP port. The port is
                // read back, and the socket is released on return so Marea.exe can bind it.
                s.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                return ((IPEndPoint)s.LocalEndPoint).Port;
            }
        }

        /// <summary>
        /// Starts Marea.exe in the folder with its console input and output redirected, broadcasting
        /// on a port of its own.
        /// </summary>
        internal static Process StartMarea(string folder)
        {
            return StartMarea(folder, FreePort());
        }

        /// <summary>
        /// The same, broadcasting on the given port (nodes on one port hear each other).
        /// </summary>
        internal static Process StartMarea(string folder, int port)
        {
            // Runs the assembly that holds ServiceContainer under mono, quoting the path in case
            // it contains spaces.
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + typeof(ServiceContainer).Assembly.Location + "\"");
            psi.WorkingDirectory = folder;
            psi.UseShellExecute = false;
            psi.RedirectStandardInput = true;
            psi.RedirectStandardOutput = true;
            // The broadcast port reaches the process only through this environment variable.
            psi.EnvironmentVariables["MAREA_BROADCAST_PORT"] = port.ToString();
            return Process.Start(psi);
        }

        /// <summary>
        /// Types the input into Marea.exe and waits for it to quit; returns its console output.
        /// </summary>
        internal static string Finish(Process p, string input)
        {
            using (p)
            {
                // Output is read asynchronously before any input is written, so neither process
                // waits on a full pipe while the other waits on it.
                Task<string> output = p.StandardOutput.ReadToEndAsync();
                p.StandardInput.Write(input);
                // Closing standard input marks the end of the scripted keys.
                p.StandardInput.Close();
                // Allows at most 120000 ms, that is two minutes. A process still running is killed
                // and the test fails instead of hanging the run; the using block still disposes
                // it.
                if (!p.WaitForExit(120000))
                {
                    p.Kill();
                    Assert.Fail("Marea.exe did not quit");
                }
                // Result waits for the read to end, which happens once the process has closed its
                // output.
                return output.Result;
            }
        }

        /// <summary>
        /// Runs Marea.exe in a new folder with this startup.xml and console input; returns the
        /// folder, with the console output in out.txt.
        /// </summary>
        private static string RunMarea(string startup, string input)
        {
            string folder = NewFolder(startup);
            // The console output is kept in out.txt so each test reads it back from the folder
            // with the logs.
            File.WriteAllText(Path.Combine(folder, "out.txt"), Finish(StartMarea(folder), input));
            return folder;
        }

        [TestMethod]
        public void StartLoadsStartupServicesAndLogsAMissingOne()
        {
            // NoSuchService is listed first, so the StartProbe assertion shows that loading goes
            // on past a missing service.
            string folder = RunMarea("<startup><service name=\"NoSuchService\" start=\"true\"/>" +
                "<service name=\"StartProbe\" start=\"true\"/></startup>", "1\nq\n");
            string output = File.ReadAllText(Path.Combine(folder, "out.txt"));
            StringAssert.Contains(output, "NodeManager [started]");
            StringAssert.Contains(output, "StartProbe [started]");
            // A service that cannot be loaded is reported in marea.log with the container's own
            // wording.
            StringAssert.Contains(File.ReadAllText(Path.Combine(folder, "marea.log")), "Cannot found service: NoSuchService");
            // Quit shuts the container down, which stops the started service.
            Assert.AreEqual("start\nstop\n", File.ReadAllText(Path.Combine(folder, "probe.log")));
        }

        [TestMethod]
        public void MenuStopsAndStartsByNameAndShowsPrimitivesAndVersion()
        {
            // The script starts StartProbe by name, lists services, shows the four primitive
            // listings, stops StartProbe by name, lists again, tries to stop an unknown service,
            // asks for the version and quits. Each step's answer is one of the strings checked
            // below.
            string folder = RunMarea("<startup><service name=\"StartProbe\" start=\"false\"/></startup>",
                "2\nStartProbe\n1\n4\n5\n6\n7\n3\nStartProbe\n1\n3\nNoSuchService\nv\nq\n");
            string output = File.ReadAllText(Path.Combine(folder, "out.txt"));
            StringAssert.Contains(output, "Started");
            StringAssert.Contains(output, "StartProbe [started]");
            StringAssert.Contains(output, "StartProbe.level");
            StringAssert.Contains(output, "No events known");
            StringAssert.Contains(output, "NodeManager -> ListServices");
            StringAssert.Contains(output, "No files known");
            StringAssert.Contains(output, "Stopped");
            StringAssert.Contains(output, "StartProbe [stopped]");
            StringAssert.Contains(output, "Could not stop the service");
            StringAssert.Contains(output, "MAREA v1.9-346");
            // Only one stop is logged: the service was stopped from the menu, and quitting
            // afterwards adds no second stop.
            Assert.AreEqual("start\nstop\n", File.ReadAllText(Path.Combine(folder, "probe.log")));
        }

        /// <summary>
        /// Stopping from the menu a service that is not running (the VAS Lite's Stop throws then) is answered, and
        /// the menu goes on.
        /// </summary>
        [TestMethod]
        public void MenuStopOfAServiceThatThrowsIsAnsweredAndTheMenuGoesOn()
        {
            // StartProbe-style start is off, and the stop prompt is answered with the service's
            // displayed name, not its startup.xml name.
            string folder = RunMarea("<startup><service name=\"VirtualAutopilotLiteService\" start=\"false\"/></startup>",
                "3\nVirtual Autopilot System Lite\n1\nq\n");
            string output = File.ReadAllText(Path.Combine(folder, "out.txt"));
            StringAssert.Contains(output, "Could not stop the service");
            StringAssert.Contains(output, "Virtual Autopilot System Lite [stopped]");
        }

        private static string Unique(string name)
        {
            // Builds a name such as T1a2b3c4d.level from eight hex digits of a new GUID, so names
            // from different tests in the shared container differ.
            return "T" + Guid.NewGuid().ToString("N").Substring(0, 8) + "." + name;
        }

        [TestMethod]
        public void VariableChangeReachesEverySubscriber()
        {
            ServiceContainer container = TestContainer.Get();
            string name = Unique("level");
            Probe publisher = new Probe("Publisher") { Variables = new[] { name } };
            Probe first = new Probe("First"), second = new Probe("Second");
            publisher.Start(container);
            // The two probes subscribe straight through the container; only the publisher
            // registers through Start.
            container.SubscribeVariable(name, first);
            container.SubscribeVariable(name, second);
            try
            {
                container.VariableChange(name, 42);
                // Delivery is checked through WaitFor, with its result asserted, instead of being
                // read right after VariableChange.
                Assert.IsTrue(Probe.WaitFor(() => first.Received.Count == 1 && second.Received.Count == 1));
                Assert.AreEqual(name, first.Received.First().Key);
                Assert.AreEqual(42, second.Received.First().Value);
                // The container lists exactly one publisher for the name: the probe started above.
                Assert.AreEqual(publisher, container.GetVariablePublishers(name).Single());
            }
            finally
            {
                container.UnsubscribeVariable(name, first);
                container.UnsubscribeVariable(name, second);
                // Subscriptions are undone before the publisher stops, so the shared container is
                // left without this test's names.
                publisher.Stop(container);
            }
        }

        [TestMethod]
        public void EventFiredReachesSubscribers()
        {
            ServiceContainer container = TestContainer.Get();
            string name = Unique("alarm");
            Probe publisher = new Probe("Publisher") { Events = new[] { name } };
            Probe consumer = new Probe("Consumer");
            publisher.Start(container);
            container.SubscribeEvent(name, consumer);
            try
            {
                container.EventFired(name, "fire");
                Assert.IsTrue(Probe.WaitFor(() => consumer.Received.Count == 1));
                Assert.AreEqual("fire", consumer.Received.First().Value);
                // The consumer list for the name holds exactly the one subscriber.
                Assert.AreEqual(consumer, container.GetEventConsumers(name).Single());
            }
            finally
            {
                container.UnsubscribeEvent(name, consumer);
                publisher.Stop(container);
            }
        }

        /// <summary>
        /// Records what reaches it, with a handler slow enough for overlapping calls to show.
        /// </summary>
        private class SlowConsumer : Probe
        {
            /// <summary>
            /// The number of calls inside EventFired right now. It is changed with Interlocked
            /// because deliveries may arrive on different threads.
            /// </summary>
            private int running;
            /// <summary>
            /// The highest count running has reached; 1 means no two deliveries overlapped.
            /// </summary>
            public int MostAtOnce;

            public SlowConsumer() : base("Slow") { }

            /// <summary>
            /// Variable changes go through the same counted path, so one class serves as both kinds
            /// of consumer.
            /// </summary>
            public override void VariableChanged(string id, object value) { EventFired(id, value); }

            public override void EventFired(string id, object value)
            {
                MostAtOnce = Math.Max(MostAtOnce, Interlocked.Increment(ref running));
                // The 1 ms pause widens the window in which an overlapping delivery would raise
                // running to 2.
                Thread.Sleep(1);
                base.EventFired(id, value);
                Interlocked.Decrement(ref running);
            }
        }

        /// <summary>
        /// A burst of an event and of a variable: each local consumer gets them one at a time, in the order sent.
        /// </summary>
        [TestMethod]
        public void BurstsReachEachConsumerOneAtATimeInOrder()
        {
            ServiceContainer container = TestContainer.Get();
            string alarm = Unique("alarm"), level = Unique("level");
            Probe publisher = new Probe("Publisher") { Events = new[] { alarm }, Variables = new[] { level } };
            SlowConsumer events = new SlowConsumer(), values = new SlowConsumer();
            publisher.Start(container);
            container.SubscribeEvent(alarm, events);
            container.SubscribeVariable(level, values);
            try
            {
                // Sends 200 of each, interleaved: event i, then variable i.
                for (int i = 0; i < 200; i++)
                {
                    container.EventFired(alarm, i);
                    container.VariableChange(level, i);
                }
                foreach (SlowConsumer c in new[] { events, values })
                {
                    Assert.IsTrue(Probe.WaitFor(() => c.Received.Count == 200));
                    // The received values, cast to int, must be exactly 0 to 199 in the order
                    // sent.
                    CollectionAssert.AreEqual(Enumerable.Range(0, 200).ToArray(), c.Received.Select(r => (int)r.Value).ToArray());
                    // A MostAtOnce of 1 shows that the slow handler never ran twice at once for
                    // one consumer.
                    Assert.AreEqual(1, c.MostAtOnce);
                }
            }
            finally
            {
                container.UnsubscribeEvent(alarm, events);
                container.UnsubscribeVariable(level, values);
                publisher.Stop(container);
            }
        }

        [TestMethod]
        public void FunctionCallsReachTheProviderAndBringBackItsValue()
        {
            ServiceContainer container = TestContainer.Get();
            string name = Unique("next");
            int calls = 0;
            Probe provider = new Probe("Provider") { Functions = new[] { name } };
            // Counts each call, throws for a negative argument and otherwise returns the argument
            // plus one; for example, 41 gives 42.
            provider.OnCall = (id, p) =>
            {
                Interlocked.Increment(ref calls);
                if ((int)p[0] < 0) throw new ArgumentException("negative");
                return (int)p[0] + 1;
            };
            Probe caller = new Probe("Caller");
            provider.Start(container);
            try
            {
                Assert.AreEqual(42, container.CallFunctionT(name, caller, 41));
                // An exception of the provider comes back as the value.
                Assert.IsInstanceOfType(container.CallFunctionT(name, caller, -1), typeof(ArgumentException));
                // CallFunction without T is not awaited for a value. The count reaching 3, after
                // 41 and -1, shows it still reached the provider.
                container.CallFunction(name, caller, 1);
                Assert.IsTrue(Probe.WaitFor(() => calls == 3));
            }
            finally
            {
                provider.Stop(container);
            }
        }

        [TestMethod]
        public void OverlappingCallsOfOneFunctionAllReturn()
        {
            ServiceContainer container = TestContainer.Get();
            string name = Unique("gated");
            // Gate i holds the call whose argument is i. Gates 0 and 1 start closed; gate 2 is
            // already open, so the third call returns at once.
            ManualResetEvent[] gates = { new ManualResetEvent(false), new ManualResetEvent(false), new ManualResetEvent(true) };
            int entered = 0;
            Probe provider = new Probe("Provider") { Functions = new[] { name } };
            provider.OnCall = (id, p) =>
            {
                Interlocked.Increment(ref entered);
                gates[(int)p[0]].WaitOne();
                return p[0];
            };
            provider.Start(container);
            try
            {
                // The first call ends while the second is still in progress; a third call then
                // starts and must not take the slot of the second.
                Task<object> first = Task.Run(() => container.CallFunctionT(name, new Probe("Caller"), 0));
                // Waits until the first call is inside the provider before the second starts,
                // which fixes the order in which they entered.
                Assert.IsTrue(Probe.WaitFor(() => entered == 1));
                Task<object> second = Task.Run(() => container.CallFunctionT(name, new Probe("Caller"), 1));
                Assert.IsTrue(Probe.WaitFor(() => entered == 2));
                gates[0].Set();
                Assert.AreEqual(0, first.Result);
                // Expects its own value, 2, and not the 1 still owed to the blocked second call.
                Assert.AreEqual(2, container.CallFunctionT(name, new Probe("Caller"), 2));
                gates[1].Set();
                Assert.AreEqual(1, second.Result);
            }
            finally
            {
                // The gates are opened again in finally, so a failed assertion leaves no provider
                // call blocked when the provider stops.
                gates[0].Set();
                gates[1].Set();
                provider.Stop(container);
            }
        }

        [TestMethod]
        public void UnknownFunctionAnswersWithATimeout()
        {
            ServiceContainer container = TestContainer.Get();
            // No provider has this unique name, so the TimeoutException comes back as the value
            // instead of being thrown.
            object result = container.CallFunctionT(Unique("nobody"), new Probe("Caller"), 1);
            Assert.IsInstanceOfType(result, typeof(TimeoutException));
        }

        [TestMethod]
        public void PublishedFileReachesItsConsumers()
        {
            ServiceContainer container = TestContainer.Get();
            // 100000 bytes of i*7 cut to a byte; for example, i = 40 gives 280, which is stored as
            // 24.
            byte[] content = Enumerable.Range(0, 100000).Select(i => (byte)(i * 7)).ToArray();
            Probe publisher = new Probe("Publisher");

            // Published first: the consumer gets a copy as it subscribes.
            string name = Unique("map");
            FileId published = container.PublishFile(name, new MemoryStream(content), publisher);
            MemoryStream copy = new MemoryStream();
            // GetFile on a name that is already published has filled copy by the time it returns,
            // as the next assertion reads it at once.
            FileId got = container.GetFile(name, copy);
            CollectionAssert.AreEqual(content, copy.ToArray());
            Assert.AreEqual(1, got.Completed);

            // Subscribed first: the copy comes when the file is published, with OnCompletion.
            string later = Unique("photo");
            MemoryStream waiting = new MemoryStream();
            FileId pending = container.GetFile(later, waiting);
            int completed = 0;
            // The handler is attached before the file is published, so the completion cannot pass
            // unnoticed.
            pending.OnCompletion += f => Interlocked.Increment(ref completed);
            container.PublishFile(later, new MemoryStream(content), publisher);
            Assert.IsTrue(Probe.WaitFor(() => completed == 1));
            CollectionAssert.AreEqual(content, waiting.ToArray());
            container.UnpublishFile(published);

            // A subscription nobody publishes for can be cancelled.
            container.CancelFile(container.GetFile(Unique("never"), new MemoryStream()));
        }

        [TestMethod]
        public void TwoDtusOfOneBlockWrittenAtOnceCountTheBlockOnce()
        {
            ServiceContainer container = TestContainer.Get();
            // The transfer writes into its own folder under TestContainer.Folder.
            string folder = Path.Combine(TestContainer.Folder, Unique("in"));
            Directory.CreateDirectory(folder);
            // Two blocks of two DTUs of 10 bytes.
            Marea.FileProtocol.InTransfer it = new Marea.FileProtocol.InTransfer(Unique("split"));
            it.Configure(new Marea.FileProtocol.TransferDescription(1, 7, 2, 4, 2, 10, 40, Transport.Control, Transport.Control, "split", false), folder);
            // The first DTU of block 0 stops after it is put, waiting for the subscribers' lock to
            // note its pass; the second completes the block meanwhile.
            System.Reflection.BindingFlags field = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            // Reflection reaches the private subscribers object and Blocks array, so the test can
            // hold the same lock WriteDTU waits on and watch block 0 fill.
            object subscribers = typeof(Marea.FileProtocol.InTransfer).GetField("subscribers", field).GetValue(it);
            Marea.FileProtocol.Block[] blocks = (Marea.FileProtocol.Block[])typeof(Marea.FileProtocol.Transfer).GetField("Blocks", field).GetValue(it);
            Task first;
            // Monitor locks are re-entrant, so the second WriteDTU, on this thread, passes this
            // lock while the first task stays blocked on it.
            lock (subscribers)
            {
                first = Task.Run(() => it.WriteDTU(new Marea.FileProtocol.DTU(1, 7, 1, 0, 0, new byte[10])));
                // Waits until DTU 0 of block 0 has been put, so the first write is stopped at the
                // lock before the second one starts.
                Assert.IsTrue(Probe.WaitFor(() => blocks[0].isDTUComplete(0)));
                it.WriteDTU(new Marea.FileProtocol.DTU(1, 7, 1, 0, 1, new byte[10]));
            }
            // The first task can finish only after this thread leaves the lock.
            first.Wait();
            // Only block 0 has come, so the transfer is not complete.
            Assert.IsFalse(it.Completed);
        }

        /// <summary>
        /// A waiting consumer is cancelled beside another, though no producer has been found to
        /// tell; the files the container opens for a path are closed when it lets them go: a
        /// consumer's when it is cancelled, a publisher's old one when it is updated.
        /// </summary>
        [TestMethod]
        public void CancelledConsumersAndReplacedFilesAreLetGo()
        {
            ServiceContainer container = TestContainer.Get();
            string folder = Path.Combine(TestContainer.Folder, Unique("paths"));
            Directory.CreateDirectory(folder);
            string first = Path.Combine(folder, "first"), second = Path.Combine(folder, "second"), got = Path.Combine(folder, "got");
            File.WriteAllBytes(first, new byte[] { 1, 2, 3 });
            File.WriteAllBytes(second, new byte[] { 4, 5 });

            FileId published = container.PublishFile(Unique("plan"), first, new Probe("Publisher"));
            container.UpdateFile(published, second);
            // Opening with FileShare.None fails while any other handle to the file is open, so
            // this shows the container closed the first file once it was replaced.
            new FileStream(first, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
            container.UnpublishFile(published);

            string name = Unique("wanted");
            FileId toPath = container.GetFile(name, got);
            // A second consumer of the same name is cancelled while toPath is still waiting.
            container.CancelFile(container.GetFile(name, new MemoryStream()));
            container.CancelFile(toPath);
            // The same check for the consumer's target path after its cancellation.
            new FileStream(got, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
        }

        [TestMethod]
        public void UnregisterServiceRemovesItFromEveryPrimitive()
        {
            ServiceContainer container = TestContainer.Get();
            string variable = Unique("speed"), evt = Unique("done"), function = Unique("reset");
            Probe service = new Probe("Leaving") { Variables = new[] { variable }, Events = new[] { evt }, Functions = new[] { function } };
            Probe other = new Probe("Other") { Variables = new[] { variable } };
            service.Start(container);
            other.Start(container);
            // The leaving service also consumes its own event, so its consumer entry must go as
            // well.
            container.SubscribeEvent(evt, service);
            service.Stop(container);
            try
            {
                // The variable keeps only the publisher that is still running.
                Assert.AreEqual(other, container.GetVariablePublishers(variable).Single());
                Assert.AreEqual(0, container.GetEventPublishers(evt).Length);
                Assert.AreEqual(0, container.GetEventConsumers(evt).Length);
                // With its only provider gone, the function answers as an unknown one does, with a
                // TimeoutException as the value.
                Assert.IsInstanceOfType(container.CallFunctionT(function, other), typeof(TimeoutException));
            }
            finally
            {
                other.Stop(container);
            }
        }

        [TestMethod]
        public void NodeManagerFunctionsAnswerThroughTheContainer()
        {
            ServiceContainer container = TestContainer.Get();
            string name = Unique("watched");
            // The probe gets a unique name, so the description lookups below match only this
            // probe.
            Probe probe = new Probe(Unique("Probe"));
            probe.Start(container);
            // This subscription is what GetSubscriptionList is expected to report as the single
            // entry.
            container.SubscribeVariable(name, probe);
            try
            {
                // The NodeManager functions are called by name through CallFunctionT, like any
                // other provider.
                CollectionAssert.Contains((string[])container.CallFunctionT("ListServices", probe), "NodeManager");
                Assert.AreEqual(true, container.CallFunctionT("IsStarted", probe, "NodeManager"));
                ServiceDescription[] all = (ServiceDescription[])container.CallFunctionT("GetServiceDescription", probe);
                Assert.IsTrue(all.Any(d => d.Name == probe.Name));
                Assert.AreEqual(probe.Name, ((ServiceDescription)container.CallFunctionT("GetServiceDescription", probe, probe.Name)).Name);
                Assert.AreEqual(1, ((Subscription[])container.CallFunctionT("GetSubscriptionList", probe)).Length);
            }
            finally
            {
                container.UnsubscribeVariable(name, probe);
                probe.Stop(container);
            }
        }

        [TestMethod]
        public void NodeManagerAnswersSurviveTheCoder()
        {
            ServiceContainer container = TestContainer.Get();
            string name = Unique("watched");
            Probe probe = new Probe(Unique("Probe")) { Variables = new[] { Unique("out") } };
            probe.Start(container);
            container.SubscribeVariable(name, probe);
            try
            {
                // Each answer as a remote caller gets it: in a ReturnFunction through MareaCoder.
                Func<string, object[], object> remote = (function, parameters) =>
                {
                    // The same call id, 7, is used for every answer, since only the value is
                    // checked after the trip through Serialize and Deserialize.
                    object value = container.CallFunctionT(function, probe, parameters);
                    byte[] bytes = Marea.Coder.MareaCoder.Serialize(new ReturnFunction(function, 7, value));
                    return ((ReturnFunction)Marea.Coder.MareaCoder.Deserialize(bytes)).value;
                };
                CollectionAssert.Contains((string[])remote("ListServices", new object[0]), "NodeManager");
                ServiceDescription[] all = (ServiceDescription[])remote("GetServiceDescription", new object[0]);
                ServiceDescription mine = all.Single(d => d.Name == probe.Name);
                // A description that is not set must come back as null after encoding, not as an
                // empty string.
                Assert.IsNull(mine.Description);
                Assert.AreEqual(probe.Variables[0], mine.Variables.Single().Name);
                ServiceDescription one = (ServiceDescription)remote("GetServiceDescription", new object[] { probe.Name });
                Assert.AreEqual(probe.Variables[0], one.Variables.Single().Name);
                Assert.AreEqual(1, ((Subscription[])remote("GetSubscriptionList", new object[0])).Length);
            }
            finally
            {
                container.UnsubscribeVariable(name, probe);
                probe.Stop(container);
            }
        }

        [TestMethod]
        public void UnknownServiceIsNeitherStartedNorStopped()
        {
            ServiceContainer container = TestContainer.Get();
            Probe caller = new Probe("Caller");
            // Each NodeManager function answers false for an unknown service instead of throwing.
            Assert.AreEqual(false, container.CallFunctionT("StartService", caller, "NoSuchService"));
            Assert.AreEqual(false, container.CallFunctionT("StopService", caller, "NoSuchService"));
            Assert.AreEqual(false, container.CallFunctionT("IsStarted", caller, "NoSuchService"));
        }

        /// <summary>
        /// A Discover of every variable (other nodes send one when they start) while services of
        /// this node publish new ones.
        /// </summary>
        [TestMethod]
        public void DiscoverOfAllVariablesWhileOthersArePublished()
        {
            // A standalone VariablesManager, with no container around it.
            VariablesManager variables = new VariablesManager();
            Probe probe = new Probe("Discovered");
            variables.AddNewPublisherForVariable("D.0", probe);
            // A second thread adds D.1 to D.1999 while this thread keeps discovering every
            // variable with "*". The test passes as long as no call throws.
            Thread publisher = new Thread(() => { for (int i = 1; i < 2000; i++) variables.AddNewPublisherForVariable("D." + i, probe); });
            publisher.Start();
            try
            {
                while (publisher.IsAlive) variables.DiscoverPublisherForVariable("*");
            }
            finally
            {
                // Joined in finally, so the thread does not outlive the test even when discovery
                // throws.
                publisher.Join();
            }
        }
    }
}
