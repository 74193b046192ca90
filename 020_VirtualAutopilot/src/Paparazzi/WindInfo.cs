/*
 * Parses a wind and airspeed message into the shared Parameters, then publishes and prints both
 * values.
 */
using System;
using System.Globalization;


namespace VirtualAutopilot.Paparazzi
{
    class WindInfo
    {
        Parameters param = GlobalArea_VAS.getInstance().parameters;

        public void Store(string[] messageBlock, VirtualAutopilotService VAS)
        {

            // Fields 1 to 3 hold north wind, east wind and indicated airspeed, and element 0 is
            // not read. The en-US culture expects '.' as the decimal point, and a bad or missing
            // field throws before anything is published.
            param.windEstimated.North = float.Parse(messageBlock[1], System.Globalization.NumberStyles.Float, new CultureInfo("en-US"));
            param.windEstimated.East = float.Parse(messageBlock[2], System.Globalization.NumberStyles.Float, new CultureInfo("en-US"));
            param.airSpeed.Ind_speed = float.Parse(messageBlock[3].Substring(0, messageBlock[3].Length), System.Globalization.NumberStyles.Float, new CultureInfo("en-US"));

            VAS.publisher.Windestimated();
            VAS.publisher.Airspeed();

            Console.WriteLine("Wind North: " + param.windEstimated.North);
            Console.WriteLine("Wind East: " + param.windEstimated.East);
            Console.WriteLine("Airspeed: " + param.airSpeed.Ind_speed + "\n");

        }
    }
} //namespace
