using System;

namespace IADSB
{
    /// <summary>
    /// An ADS-B report as ADSBReceiverService publishes it in the variable "ADSBMessage":
    /// latitude, longitude and the magnetic heading in radians, altitude in metres.
    /// Public fields and a parameterless constructor, so the container's coder can carry it.
    /// </summary>
    [Serializable]
    public class IADSB
    {
        public string Callsign;
        public double Latitude;
        public double Longitude;
        public double Altitude;
        public double Heading;

        public IADSB() { }

        public IADSB(string callsign, double latitude, double longitude, double altitude, double heading)
        {
            this.Callsign = callsign;
            this.Latitude = latitude;
            this.Longitude = longitude;
            this.Altitude = altitude;
            this.Heading = heading;
        }
    }
}
