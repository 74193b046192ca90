using System;

namespace Marea.Gateway
{
    /// <summary>
    /// This class provides connectivity to full-duplex serial connections.
    /// </summary>
    public class SerialLink : Link
    {
        /// <summary>
        /// The serial port the link is going to use.
        /// </summary>
        public string port;

        /// <summary>
        /// The baud rate of the serial connection of this port.
        /// </summary>
        public int baudRate;

        /// <summary>
        /// Options, such as prefered protocol (AP04)
        /// </summary>
        public string[] options;

        /// <summary>
        /// Creates a SerialLink with specified options. The options array may contain "ap04cpu" for an AP04 processor transport,
        /// or "ap04rf" or "gcs02rf" for an AP04/GCS02 radio link transport. Unknown options are ignored. If the options
        /// array is null a plain serial transport is used.
        /// </summary>
        /// <param name="port">The serial port.</param>
        /// <param name="baudRate">The baud rate of the connection.</param>
        /// <param name="metric">An associated cost of the direction of the gateway. This number is a measure of the distance or time
        /// needed to reach the destination. Metrics below 16 are valid connections while a 16 indicates the destination is unreachable.</param>
        /// <param name="isLocal">A flag that indicates if the connection is the local side of the gateway connection.</param>
        /// <param name="options">The options to use with the serial connection.</param>
        public SerialLink(string port, int baudRate, ushort metric, bool isLocal, string[] options)
            : base(metric, isLocal)
        {
            this.port = port;
            this.baudRate = baudRate;
            this.options = options;
        }

        /// <summary>
        /// This function creates the transports.
        /// </summary>
        /// <returns>The transports for this link.</returns>
        public override ITransport[] CreateTransports()
        {
            // Only one transport is ever created; with several options, the last recognised one
            // wins, and if none is recognised t[0] stays null.
            ITransport[] t = new ITransport[1];

            if (options == null)
            {
                // Only the plain transport uses the control-flagged (true) address; the option
                // transports use the non-control form.
                t[0] = new SerialTransport(new SerialTransportAddress(port, true), baudRate);
            }
            else
            {
                foreach (string option in options) switch (option)
                    {
                        case "ap04cpu":
                            t[0] = new AP04Processor(new SerialTransportAddress(port,false), baudRate);
                            break;
                        case "ap04rf":
                            t[0] = new AP04_GCS02RadioLink(new SerialTransportAddress(port, false), baudRate);
                            break;
                        case "gcs02rf":
                            t[0] = new AP04_GCS02RadioLink(new SerialTransportAddress(port, false), baudRate);
                            break;
                        default:
                            log.Warn("Unkown Serial Transport option ingored: " + option);
                            break;
                    }
            }
            return t;
        }

        /// <summary>
        /// This function compares a transport address with the one of this object.
        /// </summary>
        /// <param name="ta">The transport address.</param>
        /// <returns>True if this object has the same serial port specified as the transport address, false otherwise.</returns>
        public override bool IsSameNetwork(TransportAddress ta)
        {
            if (ta is SerialTransportAddress)
                return port == ((SerialTransportAddress)ta).serialport;
            return false;
        }

        /// <summary>
        /// Gets the address of this link.
        /// </summary>
        /// <returns>The address of the SerialTransport.</returns>
        public override TransportAddress GetNextMulticast()
        {
            // A serial link has a single peer, so multicast and broadcast both map to the port's
            // non-control address.
            return new SerialTransportAddress(port, false);
        }

        /// <summary>
        /// Gets the address of this link.
        /// </summary>
        /// <returns>The address of the SerialTransport.</returns>
        public override TransportAddress GetBroadcastAddress()
        {
            return GetNextMulticast();
        }

        /// <summary>
        /// Gets the address of this link.
        /// </summary>
        /// <returns>The address of the SerialTransport.</returns>
        public override TransportAddress GetControlAddress()
        {
            return new SerialTransportAddress(port, true);
        }

        /// <summary>
        /// This function checks if the link is currently able to be used.
        /// </summary>
        /// <returns>True if it can be used, false otherwise.</returns>
        public override bool IsAvailable()
        {
            // A link is usable only while the operating system lists the port; the name comparison
            // is exact and case-sensitive.
            if (Array.IndexOf<String>(System.IO.Ports.SerialPort.GetPortNames(), port) < 0)
            {
                return false;
            }
            return true;
        }
    }
}
