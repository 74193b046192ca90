/*
 * Loads four integer UAV settings from an XML file located relative to the folder of the running
 * assembly.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;

namespace VirtualAutopilotLite
{
    class UAVProperties
    {
        public int model;
        public int stallspeed;
        public int approximationspeed;
        public int bankangle;
        public string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        public UAVProperties()
        {
        }
       
        /// <summary>
        /// Reads the file as a flat stream of text nodes. A text containing a setting's name
        /// selects that setting, and the next text without any name is parsed as its integer. A
        /// name with no value after it leaves the field at its previous value, which is 0 by
        /// default. Non-integer text makes Convert.ToInt32 throw out of this method.
        /// </summary>
        public void StartReadingXML()
        {
            // The path is built with backslashes and climbs one directory above the assembly's
            // folder.
            XmlTextReader reader = new XmlTextReader(path + @"\..\VASLite\VirtualAutopilotLayer\XMLConfig\UAVProperties.xml");
            // With no resolver, external resources such as DTDs and entities are not fetched.
            reader.XmlResolver = null;

            String node = "";

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Text)
                {
                    if (reader.Value.Contains("model"))
                        node = "model";
                    else if (reader.Value.Contains("stallspeed"))
                        node = "stallspeed";
                    else if (reader.Value.Contains("approximationspeed"))
                        node = "approximationspeed";
                    else if (reader.Value.Contains("bankangle"))
                        node = "bankangle";
                    else
                        switch (node)
                        {
                            case "model":
                                model = Convert.ToInt32(reader.Value);
                                break;

                            case "stallspeed":
                                stallspeed = Convert.ToInt32(reader.Value);
                                break;

                            case "approximationspeed":
                                approximationspeed = Convert.ToInt32(reader.Value);
                                break;

                            case "bankangle":
                                bankangle = Convert.ToInt32(reader.Value);
                                break;
                        }
                }
            }
        }    
    }
}
