/*
 * Loads three integer settings (model, queue_length and states) from an XML file located relative
 * to the running assembly's folder. StartReadingXML walks every text node: a node whose text
 * contains one of the three keywords selects that setting, and each later text node without a
 * keyword is converted to int and stored in it.
 */
using System.Xml;
using System.IO;
using VirtualAutopilotInterface;
using System;
using USAL;
using System.Reflection;

namespace VirtualAutopilotLite
{
    internal class ApProperties
    {
        public int model;
        public int queue_length;
        public int states;
        public string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        //Constructor. Initiate properties with xml info file

        public ApProperties() { }
        public void StartReadingXML()
        {
            // Example: text nodes "model" then "3" set model to 3. Since parameter is never reset,
            // a further plain text node overwrites the same field, and a non-numeric one makes
            // Convert.ToInt32 throw.
            XmlTextReader textReader = new XmlTextReader(path +"\\..\\VASLite\\VirtualAutopilotLayer\\XMLConfig\\ApProperties.xml");
            textReader.XmlResolver = null;
            string parameter = "";
            while (textReader.Read())
            {
                if (textReader.NodeType == XmlNodeType.Text)
                {
                    // Contains is used, not equality, so any value text holding a keyword is taken
                    // as a key rather than a number.
                    if (textReader.Value.Contains("model"))
                        parameter = "model";
                    else if (textReader.Value.Contains("queue_length"))
                        parameter = "queue_length";
                    else if (textReader.Value.Contains("states"))
                        parameter = "states";

                    else switch (parameter)
                        {
                            case "model":
                                model = Convert.ToInt32(textReader.Value);
                                break;
                            case "queue_length":
                                queue_length = Convert.ToInt32(textReader.Value);
                                break;
                            case "states":
                                states = Convert.ToInt32(textReader.Value);
                                break;
                        }
                }
            }
             
        }
    }
}
