using System;
using Marea;
using USAL;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Text;

using Waypoint = USAL.Waypoint;

namespace VirtualAutopilot
{
    static class SET_WP
    {

        /// <summary>
        /// Layout: one index byte, 8-byte doubles for latitude and longitude, a 4-byte float for
        /// altitude, then a 4-byte int flag, 25 bytes in all. The index is cast to a byte, so values above 255
        /// wrap.
        /// </summary>
        public static byte[] Create(Waypoint wp, bool activated, int index)
        {
            List<byte> data_send = new List<byte>();

            data_send.Add((byte)index);
            //Coordinates Latitude, Longitud and Altitude
            data_send.AddRange(BitConverter.GetBytes(wp.latitude));
            data_send.AddRange(BitConverter.GetBytes(wp.longitude));
            data_send.AddRange(BitConverter.GetBytes(wp.altitude));

            //If activated, id=1 otherwise id=0
            if (activated)
                data_send.AddRange(BitConverter.GetBytes(1));
            else
                data_send.AddRange(BitConverter.GetBytes(0));

            //Return Array
            return data_send.ToArray();

        }//method Create.
    }
}
