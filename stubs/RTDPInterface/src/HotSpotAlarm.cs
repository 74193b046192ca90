// Stand-in for RTDPInterface.HotSpotAlarm, the alarm the image-processing payload publishes when it
// finds a hot spot: the members the flight-plan monitor reads.
using System;

namespace RTDPInterface
{
    [Serializable]
    public class HotSpotAlarm
    {
        public string FusionFileName { get; set; }
        public double CenterLatitude { get; set; }
        public double CenterLongitude { get; set; }
        public double MaxTemperature { get; set; }
    }
}
