/*
 * Checks that aircraft state published under the ECEPL variables goes out through the transmitter
 * over UDP and comes back from the receiver as an ADSBMessage. A background thread plays the relay
 * on port 8000, keeping each datagram in last and forwarding it to 7000. The probe publishes
 * airspeed, turn rate, angles and position, then waits for a report and compares its fields. The
 * last raw datagram is then decoded again with the Asterix factory to check the flight level and
 * time of day as sent.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Marea;
using USAL;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    /// <summary>
    /// ADSBTransmitter and ADSBReceiverService joined through the container, with eDEP's relay of
    /// the ADS-B reports (127.0.0.1:8000 on to 127.0.0.1:7000) done here.
    /// </summary>
    [TestClass]
    public class ADSBServicesTests
    {
        [TestMethod]
        public void TelemetryPublishedByTheVASComesBackAsADSBMessage()
        {
            // The probe stands in for the VAS, so it declares the four ECEPL variables it
            // publishes.
            ServiceContainer container = TestContainer.Get();
            Probe vas = new Probe("ECEPL")
            {
                Variables = new[] { "ECEPL.uavposition", "ECEPL.uavangles", "ECEPL.airspeed", "ECEPL.uavrateturn" }
            };
            ADSBReceiver.ADSBReceiverService receiver = new ADSBReceiver.ADSBReceiverService();
            ADSBTransmitter.ADSBTransmitter transmitter = new ADSBTransmitter.ADSBTransmitter();
            byte[] last = null;
            // Binding 8000 here takes the place of the eDEP relay; disposing it makes Receive
            // throw, which ends the thread.
            using (UdpClient relay = new UdpClient(new IPEndPoint(IPAddress.Loopback, 8000)))
            {
                new Thread(() =>
                {
                    try
                    {
                        IPEndPoint to = new IPEndPoint(IPAddress.Loopback, 7000), from = null;
                        while (true)
                        {
                            byte[] datagram = relay.Receive(ref from);
                            // Kept so the bytes as sent can be decoded once a report has come
                            // back.
                            last = datagram;
                            // A category 244 block before each report: the receiver passes over it.
                            relay.Send(new byte[] { 244, 0, 3 }, 3, to);
                            relay.Send(datagram, datagram.Length, to);
                        }
                    }
                    catch (Exception) { }   // the relay is closed at the end of the test
                }) { IsBackground = true }.Start();

                vas.Start(container);
                // The probe subscribes before the services start, so a report published as soon as
                // they run is not missed.
                container.SubscribeVariable("ADSBMessage", vas);
                receiver.Start(container);
                transmitter.Start(container);
                try
                {
                    container.VariableChange("ECEPL.airspeed", new Speed(25.7f, 27.0f));
                    container.VariableChange("ECEPL.uavrateturn", new RateTurn(0f, 0f, 0.05f));
                    container.VariableChange("ECEPL.uavangles", new Angles(-0.2f, 0.05f, 1.5f));
                    container.VariableChange("ECEPL.uavposition", new Position(-0.6, -1.02, 1000f, 990f));

                    IADSB.IADSB report = null;
                    // The lambda assigns report as it polls, so after the wait it holds the latest
                    // ADSBMessage that is an IADSB.
                    Assert.IsTrue(Probe.WaitFor(() =>
                        (report = vas.Received.Where(r => r.Key == "ADSBMessage")
                            .Select(r => r.Value as IADSB.IADSB).LastOrDefault()) != null),
                        "no ADSBMessage was published");
                    Assert.AreEqual("ECEPL100", report.Callsign);
                    Assert.AreEqual(-0.6, report.Latitude, 1e-6);
                    Assert.AreEqual(-1.02, report.Longitude, 1e-6);
                    Assert.AreEqual(1000.0, report.Altitude, 2.0);              // 6.25 ft steps
                    Assert.AreEqual(1.5, report.Heading, 1e-4); // radians, as the yaw it came from
                    // The report as sent: flight level in hundreds of feet, time of day since midnight.
                    global::AsterixTranscoder.AsterixFactory factory = new global::AsterixTranscoder.AsterixFactory();
                    factory.ProcessHeader(last);
                    // The cast takes the decoded datagram to be a CAT21 report.
                    global::AsterixTranscoder.CAT21Message sent = (global::AsterixTranscoder.CAT21Message)factory.ReturnMessage();
                    double d;
                    Assert.IsTrue(sent.GetFlightLevel().GetFlightLevel(out d)); Assert.AreEqual(33.0, d, 0.25);
                    Assert.IsTrue(sent.GetTimeOfDay().GetTimeOfDay(out d));
                    // The time of day sent only has to be within a minute of the local clock.
                    Assert.AreEqual(DateTime.Now.TimeOfDay.TotalSeconds, d, 60.0);
                }
                finally
                {
                    // Services are stopped in reverse order of starting, even when an assertion
                    // fails.
                    transmitter.Stop(container);
                    receiver.Stop(container);
                    vas.Stop(container);
                }
            }
        }
    }
}
