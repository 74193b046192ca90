/*
 * Loads autopilot settings from an XML file found relative to the running assembly and stores them
 * in public fields. StartReadingXML walks every text node in document order. A text node that
 * names a setting selects it, and the next text node that names none is parsed into the selected
 * field. Callers construct the object, call StartReadingXML, then read the fields; any setting the
 * file lacks keeps its default of 0 or null.
 */
using System;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Reflection;

namespace VirtualAutopilot
{
    class ApProperties
    {
         /// <summary>
         /// Directory of the executing assembly; StartReadingXML appends a relative path with
         /// backslash separators to it to find the XML file.
         /// </summary>
         public string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
         /// <summary>
         /// Parsed with Convert.ToInt32; each stays 0 if its key never appears in the file.
         /// </summary>
         public int model, queue_length, states;
         /// <summary>
         /// Where the Paparazzi and Rover autopilots are reached, the program the Rover's BOOT
         /// starts, and the origin (degrees) of the Rover's north/east frame.
         /// </summary>
         public string address, script;
         public double origin_lat, origin_lon;

         public ApProperties()
         { }
         public void StartReadingXML()
         {
             
             XmlTextReader reader = new XmlTextReader(path + @"\..\VAS\VirtualAutopilotLayer\XMLConfig\ApProperties.xml");
             // With a null resolver the reader does not fetch external DTDs or entities that the
             // file refers to.
             reader.XmlResolver = null;
             // Holds the most recently seen key until another key appears, so several value nodes
             // after one key each overwrite the same field in turn, and the last one wins.
             string aux = "";

             while (reader.Read())
             {
                 if (reader.NodeType == XmlNodeType.Text)
                 {
                     // These first three keys match by substring, so any text containing "model"
                     // (for example "model_id") selects model; the four keys further down need an
                     // exact match.
                     if (reader.Value.Contains("model"))
                     {
                         aux = "model";
                     }
                     else if (reader.Value.Contains("queue_length"))
                     {
                         aux = "queue_length";
                     }
                     else if (reader.Value.Contains("states"))
                     {
                         aux = "states";
                     }
                     else if (reader.Value == "address" || reader.Value == "script" || reader.Value == "origin_lat" || reader.Value == "origin_lon")
                     {
                         aux = reader.Value;
                     }
                     else
                     {

                         // A value that arrives before any key leaves aux empty, matches no case
                         // and is ignored.
                         switch (aux)
                         {
                             case ("model"):
                                 // Non-numeric or out-of-range text makes Convert.ToInt32 throw
                                 // FormatException or OverflowException, which leaves
                                 // StartReadingXML before Close is reached.
                                 this.model = Convert.ToInt32(reader.Value);
                                 break;

                             case ("queue_length"):
                                 this.queue_length = Convert.ToInt32(reader.Value);
                                 break;

                             case ("states"):
                                 this.states = Convert.ToInt32(reader.Value);
                                 break;

                             case ("address"):
                                 this.address = reader.Value;
                                 break;

                             case ("script"):
                                 this.script = reader.Value;
                                 break;

                             case ("origin_lat"):
                                 // Invariant culture makes the dot the decimal separator whatever
                                 // the machine locale, so "41.27" parses as 41.27.
                                 this.origin_lat = Convert.ToDouble(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
                                 break;

                             case ("origin_lon"):
                                 this.origin_lon = Convert.ToDouble(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
                                 break;

                         }
                     }
                 }

             }
             // Closed, so that the file can be edited between reads (the service reads it at each start).
             reader.Close();
         }
    }
}
