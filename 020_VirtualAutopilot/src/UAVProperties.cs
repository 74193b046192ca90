/*
 * Loads four integer aircraft settings from an XML file found relative to the running assembly's
 * directory. The reader walks every text node and works as a small state machine. Text that
 * contains a setting name becomes the pending key. The next text that matches no name is converted
 * to an integer and stored in that key's field. A name's text must therefore come before its
 * value.
 */
using System;
using System.IO;
using System.Xml;
using System.Reflection;


namespace VirtualAutopilot
{
    internal class UAVProperties
    {
        // specific properties of the UAV  

        public int model;
        public int stallspeed;
        public int approximationspeed;
        public int bankangle;

        /// <summary>
        /// The base directory for the settings file. It is set when the object is constructed, from
        /// the location of the executing assembly.
        /// </summary>
        public string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        public UAVProperties()
        { }

        public void StartReadingXML()
        {//Carga el fichero de propiedades del avion

            XmlTextReader reader = new XmlTextReader(path + "\\..\\VAS\\VirtualAutopilotLayer\\XMLConfig\\UAVProperties.xml");
            // With no resolver, the reader does not fetch external resources that the XML refers
            // to, such as DTDs.
            reader.XmlResolver = null;
            string xmlLastRead = "";
            while (reader.Read())
            {
                // Only text nodes are looked at, so element names play no part. xmlLastRead is
                // never reset, so a second value text after one name overwrites the same field.
                if (reader.NodeType == XmlNodeType.Text)
                    if (reader.Value.Contains("model"))
                        xmlLastRead = "model";
                    else if (reader.Value.Contains("stallspeed"))
                        xmlLastRead = "stallspeed";
                    else if (reader.Value.Contains("approximationspeed"))
                        xmlLastRead = "approximationspeed";
                    else if (reader.Value.Contains("bankangle"))
                        xmlLastRead = "bankangle";
                    else
                        switch (xmlLastRead)
                        {
                            case "model":
                                // Convert.ToInt32 throws a FormatException on text that is not an
                                // integer, and nothing in this method catches it.
                                model = System.Convert.ToInt32(reader.Value);
                                break;
                            case "stallspeed":
                                stallspeed = System.Convert.ToInt32(reader.Value);
                                break;
                            case "approximationspeed":
                                approximationspeed = System.Convert.ToInt32(reader.Value);
                                break;
                            case "bankangle":
                                bankangle = System.Convert.ToInt32(reader.Value);
                                break;
                        }
            }

        }
    }
}
