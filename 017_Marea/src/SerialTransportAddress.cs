/*
 * Identifies a peer reached over a serial port by the port's name. Equality, hashing and
 * IsSameNetwork depend on the port name and, for equality and hashing, the transport mode. The
 * forceACK flag only travels along with the address.
 */
using System;

namespace Marea
{
    [Serializable]
    public class SerialTransportAddress : TransportAddress
    {
        public string serialport;
        public bool forceACK;

        public SerialTransportAddress(){}

        public SerialTransportAddress(string port, bool forceACK)
        {
            transportMode = TransportMode.Serial;
            serialport = port;
            this.forceACK = forceACK;
        }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType()) return false;
            SerialTransportAddress sta = (SerialTransportAddress)obj;
            // forceACK is not compared, so two addresses that differ only in that flag are equal
            // and hash alike.
            return transportMode.Equals(sta.transportMode) && serialport.Equals(sta.serialport);
        }

        public override int GetHashCode()
        {
            return serialport.GetHashCode() + transportMode.GetHashCode();
        }

        public override string ToString()
        {
            return serialport + "/" + transportMode.ToString();
        }

        public override string GetAddress()
        {
            return serialport;
        }

        public override bool IsSameNetwork(TransportAddress ta)
        {
            if (ta == null || GetType() != ta.GetType()) return false;
            SerialTransportAddress sta = (SerialTransportAddress) ta;
            return this.serialport == sta.serialport;
        }

        public override TransportAddress Clone()
        {
            // The copy keeps forceACK as well as the port name.
            return new SerialTransportAddress((string) serialport.Clone(), this.forceACK);
        }
    }
}
