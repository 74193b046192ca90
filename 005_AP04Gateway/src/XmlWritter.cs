/*
 * Saves four landing waypoints to a new XML file in the working directory. The file name is the
 * DateTime.Now tick count followed by "landing.xml", so calls at different ticks write different
 * files.
 */
using System;
using System.Text;

using System.Xml;


namespace AP04_Gateway
{
    public class XmlWritter
    {
        public XmlWritter()
        { }

        /// <summary>
        /// Writes a landing root element with children wp1 to wp4, each carrying lat and lon
        /// attributes. The values come from ToString(), which follows the current culture's number
        /// format, and target_alt and the other fields are not written. Close flushes and closes
        /// the file.
        /// </summary>
        public void Write_landing(Waypoint wp1, Waypoint wp2, Waypoint wp3, Waypoint wp4)
        {
            XmlDocument xmldoc = new XmlDocument();

            XmlTextWriter textWriter = new XmlTextWriter(
               DateTime.Now.Ticks.ToString()+"landing.xml", System.Text.Encoding.UTF8);


            textWriter.Formatting = Formatting.Indented;
            textWriter.WriteStartDocument();
            textWriter.WriteStartElement("landing");

            textWriter.WriteStartElement("wp1");
            textWriter.WriteAttributeString("lat", wp1.target_lat.ToString());
            textWriter.WriteAttributeString("lon", wp1.target_lon.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteStartElement("wp2");
            textWriter.WriteAttributeString("lat", wp2.target_lat.ToString());
            textWriter.WriteAttributeString("lon", wp2.target_lon.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteStartElement("wp3");
            textWriter.WriteAttributeString("lat", wp3.target_lat.ToString());
            textWriter.WriteAttributeString("lon", wp3.target_lon.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteStartElement("wp4");
            textWriter.WriteAttributeString("lat", wp4.target_lat.ToString());
            textWriter.WriteAttributeString("lon", wp4.target_lon.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteEndDocument();
            textWriter.Close();
        }
    }
}
