/*
 * Holds parsing steps shared by the flight plan file formats, working on XPathNavigator positions
 * over the document. Construction, or SetXMLCommonParser, records the namespace prefixes declared
 * on the root element and the FlightPlan that receives results. ReadFixes walks Fix elements,
 * reads their children in a fixed order, parses coordinates through ReadCoords, converts units
 * through the plan's locale, and adds each fix to the plan. ReadEmergencyReferences collects
 * emergency-fp texts into EmergencyFileRefs. An unexpected element name or malformed value raises
 * XMLFPException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Schema;
using Utils;
using log4net;

namespace FlightPlan
{
    class XMLCommonParser
    {
        /// <summary>
        /// Map from prefix to namespace URI for the root element only; IsValidFixType resolves
        /// xsi:type prefixes through it.
        /// </summary>
        private IDictionary<string, string> namespaces;

        public FlightPlan fp;

        /// <summary>
        /// True for dest, next and prev, the child elements Leg.AppendXml writes for a leg.
        /// </summary>
        public static bool IsCommonLegField(string elem_name)
        {
            string[] commonFields = { "dest", "next", "prev" };
            return ( Array.IndexOf(commonFields, elem_name) >= 0 );
        }
        //Attributtes
        public ArrayList EmergencyFileRefs
        {
          get { return emergencyFileRefs; }
          set { emergencyFileRefs = value; }
        }

        // XML Schema namespaces
        private string xs_instance_ns = "http://www.w3.org/2001/XMLSchema-instance";
        private string xs_flightplan_ns = XMLFPParser.xs_flightplan_ns;
        private string xs_update_ns = "http://fpschema.example/schema/FlightPlanUpdate/1.1";

        /// <summary>
        /// Starts null, so it must be given a list before ReadEmergencyReferences adds to it.
        /// </summary>
        public ArrayList emergencyFileRefs = null;

        /// <summary>
        /// Constructor. Initialize object state.
        /// </summary>
        /// <param name="xnav">an xpathnavigator positioned on a file of any type
        /// (FlightPlan, SFPUpdate or EFPUpdate) </param>
        /// <param name="fp">Flight Plan associated to the file being parsed</param>
        public XMLCommonParser(XPathNavigator xnav, FlightPlan fp)
        {
           // Moves to the document element; Local scope yields only namespaces declared on that
           // element, not inherited ones.
           xnav.MoveToRoot();
           xnav.MoveToFollowing(XPathNodeType.Element);        
           namespaces = xnav.GetNamespacesInScope(XmlNamespaceScope.Local);
           this.fp = fp;
        }

        /// <summary>
        /// Repeats the constructor's setup so one instance can be pointed at another document and
        /// plan.
        /// </summary>
        public void SetXMLCommonParser(XPathNavigator xnav, FlightPlan fp)
        {
           xnav.MoveToRoot();
           xnav.MoveToFollowing(XPathNodeType.Element);        
           namespaces = xnav.GetNamespacesInScope(XmlNamespaceScope.Local);
           this.fp = fp;
        }

        public void CheckLocalName(XPathNavigator xnav, string name)
        {
            // Compares the local name only, so any prefix is accepted; the message shows the
            // qualified name.
            if (xnav.LocalName != name)
            {
                string msg = name + " node expected. Found "
                    + xnav.Name + " instead.";
                throw new XMLFPException(msg);
            }
        }

        /// <summary>
        /// Read the coordinates. Consider two different possible formats:
        /// - [d]ddºmm'ss"[N|S] [d]ddºmm'ss"[E|W]
        /// - [+|-]d.dddd [+|-]d.dddd
        /// </summary>
        /// <param name="cnav">XPathNavigator for the coordinates element</param>
        /// <param name="lat">Where to store parsed latitude</param>
        /// <param name="lon">where to store parsed longitude</param>
        public void ReadCoords(XPathNavigator cnav, 
            out GPSCoords lat, out GPSCoords lon)
        {
            string str = cnav.ToString();
            // An empty separator array splits on whitespace, so two spaces in a row yield an empty
            // piece and three pieces, which is rejected; exactly two tokens, latitude then
            // longitude, are expected.
            string[] splits = str.Trim().Split(new char[0]);
            if (splits.Length > 2)
                throw new XMLFPException("Only one space is " +
                    "allowed in coordinates element.");

            // Any hemisphere letter selects the degrees-minutes-seconds form; for example
            // 40º25'08"N splits on º, ' and " into 40, 25, 08 and N, the four pieces required.
            if (str.IndexOfAny(new char[] {'N','S','E','W'}) > -1)
            {
                char[] sep = new char[] {'º','\'','"'};
                string[] vals = splits[0].Split(sep);
                if (vals.Length != 4)
                {
                    string msg = string.Format(
                        "Malformed coordinates: {0}.", splits[0]);
                    throw new XMLFPException(msg);
                }
                int deg = Convert.ToInt32(vals[0], fp.LocaleInfo.fprovider);
                int min = Convert.ToInt32(vals[1], fp.LocaleInfo.fprovider);
                double sec = Convert.ToDouble(vals[2], fp.LocaleInfo.fprovider);
                // The first character of the last piece is the hemisphere; the flag is true for
                // the latitude and false for the longitude, as in the decimal branch.
                GPSCoords.Direction dir = GPSCoords.CharToDirection(vals[3][0],true);
                lat = new GPSCoords(deg, min, sec, dir);

                vals = splits[1].Split(sep);
                if (vals.Length != 4)
                {
                    string msg = string.Format(
                        "Malformed coordinates: {0}.", splits[1]);
                    throw new XMLFPException(msg);
                }
                deg = Convert.ToInt32(vals[0], fp.LocaleInfo.fprovider);
                min = Convert.ToInt32(vals[1], fp.LocaleInfo.fprovider);
                sec = Convert.ToDouble(vals[2], fp.LocaleInfo.fprovider);
                dir = GPSCoords.CharToDirection(vals[3][0],false);
                lon = new GPSCoords(deg, min, sec, dir);
            }
            else // decimal format
            {
                // Signed decimal degrees, for example 40.5 -3.25, parsed with the plan's format
                // provider.
                lat = new GPSCoords(
                    Convert.ToDouble(splits[0], fp.LocaleInfo.fprovider), true);
                lon = new GPSCoords(
                    Convert.ToDouble(splits[1], fp.LocaleInfo.fprovider), false);
            }
        }
        
        public void ReadFixes(XPathNavigator fnav)
        {
            // The loop moves fnav itself over its children, skipping non-element nodes such as
            // comments, so fnav ends on the last child.
            for (bool ok = fnav.MoveToFirstChild(); ok; ok = fnav.MoveToNext())
            {
                if (fnav.NodeType == XPathNodeType.Element)
                {
                    CheckLocalName(fnav, "Fix");
                    string id = fnav.GetAttribute("id", string.Empty);
                    // GetAttribute returns an empty string when the attribute is absent, so a
                    // missing id is caught here.
                    if (id == string.Empty)
                        throw new XMLFPException("Fix id required.");

                    // Read fix type
                    string type = fnav.GetAttribute("type", xs_instance_ns);
                    // The type is optional; when present it must be in prefix:name form with a
                    // valid name, and then only the name is kept, e.g. fp:RwyFixType becomes
                    // RwyFixType.
                    if (type != string.Empty && !IsValidFixType(type))
                        throw new XMLFPException(type + " is not a valid fix type.");
                    type = type.Substring(type.IndexOf(':') + 1);

                    // A clone walks the fix's children so that fnav keeps its place for the outer
                    // loop.
                    XPathNavigator xnav = fnav.Clone();

                    // position fnav on name element
                    xnav.MoveToFollowing(XPathNodeType.Element);
                    // MoveToFollowing goes to the next element in document order, so name,
                    // description and coordinates must appear in exactly this order.
                    CheckLocalName(xnav, "name");
                    string name = xnav.ToString();

                    // position fnav on description element
                    xnav.MoveToFollowing(XPathNodeType.Element);
                    CheckLocalName(xnav, "description");
                    string desc = xnav.ToString();

                    // position fnav on coordinates element
                    xnav.MoveToFollowing(XPathNodeType.Element);
                    CheckLocalName(xnav, "coordinates");
                    GPSCoords lat, lon;
                    ReadCoords(xnav, out lat, out lon);

                    Fix newf = null;
                    // Runway fixes carry three more elements, in this order: altitude, heading and
                    // length.
                    if (type != string.Empty && type == "RwyFixType")
                    {
                        // position fnav on altitude
                        xnav.MoveToFollowing(XPathNodeType.Element);
                        CheckLocalName(xnav, "altitude");
                        double alt = Convert.ToDouble(xnav.ToString(), fp.LocaleInfo.fprovider);
                        // Altitude is converted from the plan's altitude units to metres; heading
                        // is stored as read.
                        alt = Units.LengthConvert(alt, fp.LocaleInfo.altitudeUnits, Units.Length.m);

                        // position fnav on heading
                        xnav.MoveToFollowing(XPathNodeType.Element);
                        CheckLocalName(xnav, "heading");
                        double head = Convert.ToDouble(xnav.ToString(), fp.LocaleInfo.fprovider);

                        // position fnav on length for runway specific
                        xnav.MoveToFollowing(XPathNodeType.Element);
                        CheckLocalName(xnav, "length");
                        double len = Convert.ToDouble(xnav.ToString(), fp.LocaleInfo.fprovider);
                        // Length uses the plan's distance units, e.g. 9843 ft gives about 3000 m.
                        len = Units.LengthConvert(len, fp.LocaleInfo.distanceUnits, Units.Length.m);
                        
                        newf = new RwyFix(id, name, desc, lat, lon, alt, head, len);
                    }
                    else
                        newf = new Fix(id, name, desc, lat, lon);

                    fp.Fixes.Add(newf);
                }
            }
        }

        public void ReadEmergencyReferences(XPathNavigator fnav)
        {
            for (bool ok = fnav.MoveToFirstChild(); ok; ok = fnav.MoveToNext())
            {
                if (fnav.NodeType == XPathNodeType.Element)
                {
                    CheckLocalName(fnav, "emergency-fp");
                    string emerFP = fnav.ToString();
                    // Each emergency-fp child's text is added in document order.
                    EmergencyFileRefs.Add(emerFP);
                }
            }
        }

        private bool IsValidFixType(string type)
        {
            string[] validTypes = {"FixType", "RwyFixType"};
            // The prefix must be declared on the root element, or the dictionary lookup throws; it
            // must map to the flight plan namespace, and the local part must be FixType or
            // RwyFixType.
            string ns = type.Substring(0, type.IndexOf(':'));
            string t = type.Substring(type.IndexOf(':') + 1);
            if (namespaces[ns] != this.xs_flightplan_ns)
                return false;
            return (Array.IndexOf(validTypes, t) >= 0);
        }
    }
}
