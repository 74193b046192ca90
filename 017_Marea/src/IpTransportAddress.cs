/*
 * Uses an IP endpoint plus a transport mode as a transport address. XML serialization skips the
 * endpoint and carries it instead as an "address:port" string through EndPoint, whose setter
 * parses it back.
 */
using System;
using System.Xml.Serialization;
using System.Net;

namespace Marea {
	[Serializable]
	public class IpTransportAddress : TransportAddress {
		/// <summary>
		///  The ip address/port address of the transport.
		/// </summary>
		[XmlIgnore]
		public IPEndPoint ipEndPoint;
		/// <summary>
		/// XmlSerializer needs a parameterless constructor; ipEndPoint stays null until EndPoint is
		/// set.
		/// </summary>
		public IpTransportAddress() { }

		/// <summary>
		/// The endpoint as "address:port", the form XmlSerializationCoder sends it in.
		/// </summary>
		public string EndPoint {
			get { return GetAddress(); }
			set {
				// Splitting at the last colon lets the address part contain colons itself; the
				// text after that colon becomes the port. A string without a colon makes Substring
				// throw.
				int colon = value.LastIndexOf(':');
				ipEndPoint = new IPEndPoint(IPAddress.Parse(value.Substring(0, colon)), int.Parse(value.Substring(colon + 1)));
			}
		}

		public IpTransportAddress(IPAddress a, int port, TransportMode mode) {
			ipEndPoint = new IPEndPoint(a, port);
			transportMode = mode;
		}

		public override bool Equals(object obj) {
			if ((obj == null) || (this.GetType() != obj.GetType())) return false;
			IpTransportAddress iptarg = (IpTransportAddress) obj;
			// Addresses are compared by their string form, together with the port and the mode.
			return (iptarg.transportMode == this.transportMode && iptarg.ipEndPoint.Address.ToString() == this.ipEndPoint.Address.ToString() && iptarg.ipEndPoint.Port == this.ipEndPoint.Port);
		}

		public override int GetHashCode() {
			return ipEndPoint.GetHashCode() + transportMode.GetHashCode();
		}

		public override string ToString() {
			return ipEndPoint.ToString() + "/" + transportMode.ToString();
		}

		public override string GetAddress() {
			return ipEndPoint.Address.ToString() + ":" + ipEndPoint.Port;
		}

		/// <summary>
		/// Addresses of another type are never on the same network; same-type addresses are
		/// compared by Transport.IsSameNetwork.
		/// </summary>
		public override bool IsSameNetwork(TransportAddress ta) {
			if ((ta == null) || (this.GetType() != ta.GetType())) return false;
			IpTransportAddress ipta = (IpTransportAddress) ta;
			return Transport.IsSameNetwork(ipEndPoint.Address, ipta.ipEndPoint.Address);
		}

		public override TransportAddress Clone() {
			// Copies the address bytes, so the clone holds its own IPAddress and IPEndPoint.
			return new IpTransportAddress(new IPAddress(ipEndPoint.Address.GetAddressBytes()), ipEndPoint.Port, transportMode);
		}
	}
}
