/*
 * Consumes a newline-delimited, tab-separated text stream from the Paparazzi link and routes each
 * complete line by its first field. "T" lines go to telemetry storage, "W" lines to wind storage,
 * and "R" lines to waypoint-reached handling against the supplied ListAP. Read blocks until the
 * stream returns 0 bytes, so it occupies its thread for the life of the connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;

namespace VirtualAutopilot.Paparazzi
{
    class _ReadingArea
    {
        ListAP listAP;

        public _ReadingArea()
        {


        }
        
        /// <summary>
        /// reads continuously from network stream and calls appropriated class methods to deal with readings
        /// </summary>
        /// <param name="PpzData"></param>
        public void Read(NetworkStream PpzData, ListAP AP, VirtualAutopilotService VAS)
        {
            int bytes;
            byte[] data = new byte[1024];
            string responseData, pending = "";
            string[] lines, strArray;

            Telemetry telemetry = new Telemetry();
            WindInfo windInfo = new WindInfo();

            listAP = AP;

            //Read into byte buffer
            while ((bytes = PpzData.Read(data, 0, data.Length)) > 0)
            {
                // The partial line kept from the previous read is put in front. ASCII decoding
                // turns any byte above 127 into '?'.
                responseData = pending + System.Text.Encoding.ASCII.GetString(data, 0, bytes); //get bytes
                lines = responseData.Split('\n');
                // The last split piece has no newline yet (it is empty when the chunk ended in
                // '\n'), so it is kept for the next read: "T\t1\nR\t0" processes "T\t1" and holds
                // "R\t0".
                pending = lines[lines.Length - 1];

                foreach (string line in lines.Take(lines.Length - 1)) //foreach command read
                {
                    strArray = line.Split('\t');

                    if (strArray[0] == "T") // telemetry
                    {
                        telemetry.Store(strArray, VAS);
                    }
                    else if (strArray[0] == "W") // wind
                    {
                        windInfo.Store(strArray, VAS); 
                    }
                    else if (strArray[0] == "R")//Received
                    {
                        int id_AP;
                        // Non-numeric or out-of-range indices are skipped, so get_id_VAS is never
                        // asked for a slot outside the list.
                        if (strArray.Length > 1 && Int32.TryParse(strArray[1], out id_AP)
                            && id_AP >= 0 && id_AP < listAP.Length())
                        {
                            // Read before Remove, because Remove sets the slot to null.
                            USAL.id_wp id_VAS = listAP.get_id_VAS(id_AP);

                            listAP.Remove(id_AP);
                            GlobalArea_VAS.getInstance().vasArray.Remove_wp(id_VAS);
                            // The next slot becomes the current waypoint, wrapping modulo 3:
                            // reaching slot 2 makes slot 0 current. The value is null when that
                            // slot is empty.
                            GlobalArea_VAS.getInstance().currentinfoWP.wp_id = listAP.get_id_VAS((id_AP+1)%3);
                            VAS.publisher.CurrentWaypoint();
                        }
                    }
                    else
                    {
                        // other
                    } 
                }
        }
    }
        }
}
