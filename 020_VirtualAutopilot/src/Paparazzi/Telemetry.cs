/*
 * Copies one report, given as a split string array, into the shared parameters object. The report
 * carries position, airspeed and mission time. Then asks the service's publisher to push position,
 * speed and mission time, in that order.
 */
using System;
using System.Globalization;
using VirtualAutopilotInterface;
using USAL;

namespace VirtualAutopilot.Paparazzi
{
    class Telemetry
    {
        Parameters param = GlobalArea_VAS.getInstance().parameters;
        CurrentInfoWP currentWP = GlobalArea_VAS.getInstance().currentinfoWP;

        public Telemetry()
        {
        }
        public void Store(string[] messageBlock, VirtualAutopilotService VAS)
        {
            // Fields are parsed with en-US rules, so '.' is the decimal point. Multiplying by
            // π/180 turns degrees into radians, e.g. 45 becomes about 0.7854. A missing index or
            // non-numeric text throws before anything is published.
            param.uavPosition.Latitude = double.Parse(messageBlock[2], NumberStyles.Float, new System.Globalization.CultureInfo("en-US")) * 0.017453292519943295; // Convert to rad
            param.uavPosition.Longitude = double.Parse(messageBlock[3], NumberStyles.Float, new System.Globalization.CultureInfo("en-US")) * 0.017453292519943295; // Convert to rad
            param.uavPosition.Altitude = float.Parse(messageBlock[4], NumberStyles.Float, new System.Globalization.CultureInfo("en-US"));
            
            param.airSpeed.Ind_speed = float.Parse(messageBlock[5], NumberStyles.Float, new System.Globalization.CultureInfo("en-US"));
            param.airSpeed.True_speed = param.airSpeed.Ind_speed;
            
            // A substring over the full length is the whole field. The integer is scaled by 1000,
            // so "12" is stored as 12000.
            param.missionTime.Timef = int.Parse(messageBlock[6].Substring(0, messageBlock[6].Length), System.Globalization.NumberStyles.Integer, new System.Globalization.CultureInfo("en-US")) * 1000;
         
            VAS.publisher.Uavposition();
            VAS.publisher.Uavspeed();
            VAS.publisher.Missiontime();
        }
    }
}
