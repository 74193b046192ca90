/*
 * Parses the number of a reached waypoint from the second field of a message and prints it to the
 * console.
 */
using System;
using System.Xml.Serialization;
using System.Globalization;
using USAL;

namespace VirtualAutopilot.Paparazzi
{
    class WPReached
    {
        private Parameters param = GlobalArea_VAS.getInstance().parameters;
        public WPReached(){}

        public void Store(String[] messageBlock, VirtualAutopilotService VAS)
        {
            // The fixed en-US culture keeps number parsing the same on any machine locale, and a
            // malformed field makes int.Parse throw.
            int WPAP = int.Parse(messageBlock[1].Substring(0,messageBlock[1].Length), NumberStyles.Float, new CultureInfo("en-US"));
            Console.WriteLine("Waypoint ID Reached: " + WPAP + "\n");
        }
    }
}
