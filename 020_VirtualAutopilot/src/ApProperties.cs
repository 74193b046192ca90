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
         public string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
         public int model, queue_length, states;

         public ApProperties()
         { }
         public void StartReadingXML()
         {
             
             XmlTextReader reader = new XmlTextReader(path + @"\..\VAS\VirtualAutopilotLayer\XMLConfig\ApProperties.xml");
             reader.XmlResolver = null;
             string aux = "";

             while (reader.Read())
             {
                 if (reader.NodeType == XmlNodeType.Text)
                 {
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
                     else
                     {

                         switch (aux)
                         {
                             case ("model"):
                                 this.model = Convert.ToInt32(reader.Value);
                                 break;

                             case ("queue_length"):
                                 this.queue_length = Convert.ToInt32(reader.Value);
                                 break;

                             case ("states"):
                                 this.states = Convert.ToInt32(reader.Value);
                                 break;

                         }
                     }
                 }

             }
         }
    }
}
