/*
 * Loads a flight plan from CompactFlightPlan1.xml in the working directory and appends one
 * waypoint per id to the shared GlobalArea queue, using the most recently read latitude and
 * longitude in radians at altitude 700.
 */
using System;
using System.Xml;
using System.Globalization;
using USAL;

namespace CompactVAS
{
    class FlightPlanReader
    {
        #region Constructores
        public FlightPlanReader() { 
        }
        #endregion Constructores

        public void XML_Parser() {

            XmlTextReader file = new XmlTextReader("CompactFlightPlan1.xml");
            file.XmlResolver = null;
            double longitude=0, latitude=0;
            int id=0;
            // Remembers the last matching element name, so the Text node that follows it knows
            // which value it holds.
            string tag_name = "";       // indica si el valor es la coordenada o id

            while (file.Read())
            {
                if (file.Name == "latitude") tag_name = "latitude";
                else if (file.Name == "longitude") tag_name = "longitude";
                else if (file.Name == "id") tag_name = "id";


                if (file.NodeType == XmlNodeType.Text)
                    switch (tag_name)
                    {
                        case "latitude":
                            // 0.0174532925 is pi/180, so 90 degrees becomes about 1.5708 rad.
                            latitude = Convert.ToDouble(file.Value, CultureInfo.InvariantCulture) * 0.0174532925; // Pasaje de sexes a rad
                           
                            break;
                        case "longitude":
                             longitude = Convert.ToDouble(file.Value, CultureInfo.InvariantCulture) * 0.0174532925; // Pasaje de sexes a rad
                             break;
                        case "id":
                            // Only the id adds a waypoint, so latitude and longitude must come
                            // before it; otherwise the previous values, or 0 at first, are used.
                            id = Convert.ToInt32(file.Value);
                            GlobalArea.getInstance().FPqueue.Add_Waypoint(new Waypoint(new id_wp(id, "", ""), latitude, longitude, 700, 0));

                            break;
                    }
            }
            file.Close();
        }
    }
}
