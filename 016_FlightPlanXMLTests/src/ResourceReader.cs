/*
 * Reads XML text embedded as manifest resources of the test assembly. LoadFP parses that text into
 * a flight plan, while LoadUpdate returns the raw text. The name must be namespace-qualified, as
 * in "FlightPlanXMLTests.VOR-HUE-b1900d.xml".
 */
using System.Reflection;
using System.IO;
using FlightPlan;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace FlightPlanXMLTests
{
    public static class ResourceReader
    {
        public static FlightPlan.FlightPlan LoadFP(string fileName)
        {
            Assembly a = Assembly.GetExecutingAssembly();
            // GetManifestResourceStream returns null for an unknown name, and the StreamReader
            // constructor then throws ArgumentNullException.
            Stream stream = a.GetManifestResourceStream(fileName);
            StreamReader reader = new StreamReader(stream);
            string xml = reader.ReadToEnd();
            XMLFPParser parser = new XMLFPParser();
            // The parser takes its input through SetContent, which has to happen before Parse is
            // called.
            parser.SetContent(xml);
            return parser.Parse();
        }

        public static string LoadUpdate(string fileName)
        {
            Assembly a = Assembly.GetExecutingAssembly();
            Stream stream = a.GetManifestResourceStream(fileName);
            StreamReader reader = new StreamReader(stream);
            string xml = reader.ReadToEnd();
            return xml;
        }
    }
}
