/*
 * Checks that each coder turns every kind of message into bytes and back without change. A Capture
 * object plays both the transport and, through its transparent proxy, the container. The bytes a
 * coder passes to Send land in sent and are fed straight back to DataReceived, and the decoded
 * message it hands to MessageReceived lands in received. AssertSame then compares the original
 * with the decoded copy by reflection, field by field down the base types. Further tests check
 * that a framework type no message carries comes back as nothing, and that MareaCoder keeps data
 * whose first byte equals its null marker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Marea;
using Marea.Coder;
using Marea.FileProtocol;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    /// <summary>
    /// Each coder takes every kind of message to bytes (Send, to its transport) and back
    /// (DataReceived, to its container's MessageReceived).
    /// </summary>
    [TestClass]
    public class CoderTests
    {
        /// <summary>
        /// Catches what a coder sends and what it hands to the container.
        /// </summary>
        private class Capture : RealProxy, ITransport
        {
            /// <summary>
            /// The last bytes the coder handed to Send. RoundTrip clears it before each message, so
            /// a coder that sends nothing fails the IsNotNull check instead of reusing the previous
            /// message's bytes.
            /// </summary>
            public byte[] sent;
            /// <summary>
            /// The last message passed to MessageReceived on the proxy. It stays null when the
            /// coder passes nothing on, which the type-rejection test relies on.
            /// </summary>
            public Message received;

            /// <summary>
            /// As a RealProxy over IServiceContainer, every call made through GetTransparentProxy
            /// arrives in Invoke, so the interface needs no written-out members.
            /// </summary>
            public Capture() : base(typeof(IServiceContainer)) { }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                // Only MessageReceived is recorded; every other container call is accepted and
                // ignored.
                if (call.MethodName == "MessageReceived") received = (Message)call.Args[0];
                // Answers each intercepted call with a null return value and no out arguments.
                return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
            }

            /// <summary>
            /// The transport side: the coder calls this with its encoded bytes, and the destination
            /// address is not used.
            /// </summary>
            public void Send(TransportAddress t, byte[] data) { sent = data; }
            public void Start(ICoder coder) { }
            public void Stop() { }
            public TransportAddress GetTransportAddress() { return null; }
        }

        /// <summary>
        /// One instance of each message kind, built with IP and serial addresses, address arrays,
        /// object arrays, blocks and a nested message, so the nested encodings are exercised too.
        /// </summary>
        private static IEnumerable<Message> AllKinds()
        {
            TransportAddress ip = new IpTransportAddress(IPAddress.Parse("127.0.0.1"), 1026, TransportMode.PersistentTCP);
            TransportAddress serial = new SerialTransportAddress("/dev/ttyS0", true);
            Block[] blocks = { new Block(3, 0, 10, 10, false), new Block(2, 30, 10, 4, true) };
            // PutDTU is called on the first block before it goes into the Nack, so the comparison
            // also covers that block's state after the call.
            blocks[0].PutDTU(1);
            yield return new Publish("S.v", Primitive.Variable, ip);
            yield return new Discover("*", Primitive.Invocation);
            yield return new Unpublish("S.e", Primitive.Event, serial);
            yield return new Subscribe("S.v", Primitive.Variable, ip, new[] { ip, serial });
            yield return new SubscribeACK("S.e", Primitive.Event, ip);
            yield return new DialogueError("S.f", Primitive.Invocation, ip);
            yield return new Unsubscribe("S.v", Primitive.Variable, ip, serial);
            yield return new SlowData("S.v", 3.5, Primitive.Variable);
            yield return new CallFunction("S.f", new object[] { 41, "text" }, 9, ip);
            yield return new ReturnFunction("S.f", 9, "42");
            yield return new DTU(4, 2, 1, 0, 3, new byte[] { 1, 2, 3 });
            yield return new StatusRequest(4, 2, 1, 0, 1, "map");
            yield return new TransferDescription(4, 2, 3, 5, 2, 10, 44, new IpTransportAddress(IPAddress.Parse("225.0.0.1"), 1027, TransportMode.UDP), ip, "map", true);
            yield return new Nack(4, 2, 1, 0, 1, blocks, "map");
            yield return new Done(4, 2, "map", ip);
            yield return new Quit(4, 2, CancelReason.NO_INTEREST, "map", ip);
            yield return new GetUpdate(4, 2, "map", ip);
            yield return new GatewayMessage(new Publish("S.v", Primitive.Variable, ip));
            yield return new GatewayDiscover(ip, serial);
            yield return new GatewayPublish(serial, ip);
        }

        /// <summary>
        /// Same type and, field by field, the same values.
        /// </summary>
        private static void AssertSame(object expected, object actual, string path)
        {
            // When either side is null, the two values are equal only if both are null.
            if (expected == null || actual == null)
            {
                Assert.AreEqual(expected, actual, path);
                return;
            }
            Type t = expected.GetType();
            // The runtime types must match exactly; a decoded base or derived type fails here.
            Assert.AreEqual(t, actual.GetType(), path);
            // Primitives, enums, strings and IPEndPoint are compared with Equals. IPEndPoint is
            // treated as a leaf so its value equality is used rather than its private fields.
            if (t.IsPrimitive || t.IsEnum || expected is string || expected is IPEndPoint)
                Assert.AreEqual(expected, actual, path);
            else if (expected is IList)
            {
                // Arrays and lists are compared by count and then element by element, with the
                // index appended to the path so a failure names the position.
                IList e = (IList)expected, a = (IList)actual;
                Assert.AreEqual(e.Count, a.Count, path);
                // Anything else is walked by the loop below over each class in the hierarchy.
                // DeclaredOnly together with the BaseType step reaches private fields of base
                // classes, which GetFields on the derived type alone does not return.
                for (int i = 0; i < e.Count; i++) AssertSame(e[i], a[i], path + "[" + i + "]");
            }
            else
                for (; t != null; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        AssertSame(f.GetValue(expected), f.GetValue(actual), path + "." + f.Name);
        }

        private static void RoundTrip(ICoder coder)
        {
            Capture capture = new Capture();
            // The proxy is the container and the same Capture is the transport, so both ends of
            // the coder report into one object.
            coder.Start((IServiceContainer)capture.GetTransparentProxy(), capture);
            foreach (Message m in AllKinds())
            {
                capture.sent = null;
                capture.received = null;
                coder.Send(Transport.Broadcast, m);
                Assert.IsNotNull(capture.sent, m.GetType().Name + " not sent");
                // The whole caught buffer is fed back, from offset 0 for its full length; the last
                // argument is passed as null.
                coder.DataReceived(capture.sent, 0, capture.sent.Length, null);
                AssertSame(m, capture.received, m.GetType().Name);
            }
        }

        [TestMethod]
        public void MareaCoderRoundTripsEveryMessage()
        {
            RoundTrip(new MareaCoder());
        }

        [TestMethod]
        public void NetSerializationCoderRoundTripsEveryMessage()
        {
            RoundTrip(new NetSerializationCoder());
        }

        /// <summary>
        /// A framework type named in a message is not built, by either coder that reads type names.
        /// </summary>
        [TestMethod]
        public void NoCoderBuildsATypeThatMessagesDoNotCarry()
        {
            // StringCollection is a serializable framework type that no message carries.
            // MareaCoder.Deserialize must give null for it, and NetSerializationCoder must not
            // pass on a SlowData that holds it.
            object data = new System.Collections.Specialized.StringCollection();
            Assert.IsNull(MareaCoder.Deserialize(MareaCoder.Serialize(data)));
            Capture capture = new Capture();
            ICoder coder = new NetSerializationCoder();
            coder.Start((IServiceContainer)capture.GetTransparentProxy(), capture);
            coder.Send(Transport.Broadcast, new SlowData("S.v", data, Primitive.Variable));
            coder.DataReceived(capture.sent, 0, capture.sent.Length, null);
            // received stays null only if the coder never called MessageReceived on the proxy.
            Assert.IsNull(capture.received);
        }

        [Serializable]
        public struct Fix { public int Id; public string Name; }

        /// <summary>
        /// In one class: a struct field, an array of abstract addresses left null, a null string
        /// and a nested waypoint.
        /// </summary>
        [Serializable]
        public class Report { public Fix Fix; public TransportAddress[] Peers; public string Note; public USAL.Waypoint Waypoint; }

        /// <summary>
        /// Data whose first byte is the one that marks a null (the waypoint numbered 127, a text of
        /// 127 bytes, a list of 127 items), null fields, a struct field and a FileProtocol class that
        /// has no codec of its own come back as they went.
        /// </summary>
        [TestMethod]
        public void MareaCoderRoundTripsDataBeginningWithTheNullMarker()
        {
            object[] data =
            {
                new USAL.Waypoint(new USAL.id_wp(127, null, new string('s', 127)), 0.5, 0.6, 100, 20),
                new ArrayList(Enumerable.Range(0, 127).ToArray()),
                new Report { Fix = new Fix { Id = 127, Name = "IAF" }, Note = null, Waypoint = new USAL.Waypoint(new USAL.id_wp(383, "L1", "S1"), 0.1, 0.2, 300, 25) },
                new FileMessage { TransferId = 3, FileId = 9 },
            };
            // Each item goes directly through MareaCoder.Serialize and Deserialize, with no coder
            // or transport, and is compared field by field.
            foreach (object o in data)
                AssertSame(o, MareaCoder.Deserialize(MareaCoder.Serialize(o)), o.GetType().Name);
        }

        [TestMethod]
        public void XmlSerializationCoderRoundTripsEveryMessage()
        {
            RoundTrip(new XmlSerializationCoder());
        }
    }
}
