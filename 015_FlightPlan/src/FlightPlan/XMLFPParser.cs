/*
 * Turns flight plan XML text into a FlightPlan by walking an XPathDocument in a fixed element
 * order. It throws XMLFPException when an expected element or attribute is missing or unexpected.
 * Callers run SetSettings, then SetContent, then Parse. Parse creates an XMLCommonParser that
 * holds the plan being filled and its locale, so the number format and units read from Locale
 * govern every later conversion. The root's Locale, Fixes, EmergencyPlans and MainFP sections are
 * read in turn; MainFP's stages are order-checked, their legs are gathered into LegHelper objects
 * and built into Leg instances, and once every stage is added, references are updated and the
 * first stage's initial legs are checked. Each emergency file the main plan references is then
 * loaded from disk and parsed the same way into its own FlightPlan through the retargeted common
 * parser.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Schema;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Utils;
using log4net;
using log4net.Config;

#pragma warning disable 1591

namespace FlightPlan
{
    /// <summary>
    /// Performs XML-based parsing of flight plans.
    /// </summary>
    public class XMLFPParser
    {
        // Namespaces
        public static string xs_instance_ns = "http://www.w3.org/2001/XMLSchema-instance";
        /// <summary>
        /// Namespace that the root element must declare, and that the prefix of each leg's xsi:type
        /// must resolve to in IsValidLegType.
        /// </summary>
        public static string xs_flightplan_ns = "http://tortadex.syretia.es/schema/FlightPlan/1.1";

        /// <summary>
        /// Created by SetContent and consumed by Parse when it loads the XPathDocument; each
        /// emergency file gets a fresh reader through SetSettings and SetContent.
        /// </summary>
        private XmlReader reader;
        private XmlReaderSettings settings;
        /// <summary>
        /// The main plan that Parse returns; ReadMainPlan writes to it directly, while the
        /// emergency-plan path writes through common_parser.fp instead.
        /// </summary>
        private FlightPlan fp;
        private string flightPlan;
        /// <summary>
        /// Prefix-to-URI map declared on the current document's root element, replaced for each
        /// document and used by IsValidLegType to resolve leg type prefixes.
        /// </summary>
        private IDictionary<string, string> namespaces;
        /// <summary>
        /// Created in Parse; it carries the plan being filled and its locale, so every numeric
        /// conversion and fix lookup in this class goes through its fp.
        /// </summary>
        private XMLCommonParser common_parser;


        /// <summary>
        /// Shared logger for the class, used for the per-element debug trace in ReadLegElement.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// Warnings and errors are only written to the console. Because a handler is attached,
        /// XmlReader reports schema problems here instead of throwing, so parsing continues past
        /// them.
        /// </summary>
        private static void fpValidationEventHandler(object sender, ValidationEventArgs e)
        {
            if (e.Severity == XmlSeverityType.Warning)
            {
                Console.Write("WARNING: ");
                Console.WriteLine(e.Message);
            }
            else if (e.Severity == XmlSeverityType.Error)
            {
                Console.Write("ERROR: ");
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FlightPlan.XMLFPParser"/> class.
        /// </summary>
        public XMLFPParser()
        {
            
        }

        /// <summary>
        /// Sets the XML parser settings.
        /// </summary>
        public void SetSettings()
        {
          // Builds a new settings object on each call and attaches the handler to it, so this must
          // run before SetContent for the reader to pick up these options.
          settings = new XmlReaderSettings();
          settings.ConformanceLevel = ConformanceLevel.Document;
          settings.IgnoreWhitespace = true;
          settings.IgnoreComments = true;
          settings.ValidationType = ValidationType.Schema;  
          settings.ValidationEventHandler += new ValidationEventHandler(fpValidationEventHandler); 
        }

        /// <summary>
        /// Sets the content that will be parsed.
        /// </summary>
        /// <param name="content">content to set.</param>
        public void SetContent(string content)
        {
            // Wraps the text in a validating reader with the current settings; Parse reads from
            // this reader, so it must be called afterwards, once per content string.
            reader = XmlReader.Create(new StringReader(content), settings);
        }


        /// <summary>
        /// Reads a leg definition.
        /// </summary>
        /// <param name="legnav">An <see cref="XPathNavigator"/> object, pointing at 
        /// the root of a <c>leg</c> element.</param>
        /// <param name="lh">The quasi-leg to save the parsed data in, since most 
        /// data can't be used until all legs are read.</param>
        public void ReadLegElement(XPathNavigator legnav, LegHelper lh)
        {
            // legnav stays on the element throughout, and ToString yields its text content.
            // Waypoint and sequence children get a clone because ReadWaypoint and
            // ReadLegRefSequence move their navigator, and the caller continues from legnav with
            // MoveToNext.
            log.Debug(String.Format("Reading element {0} of leg {1}.", legnav.Name, lh.id));

            if (legnav.Name == "dest")
                lh.destination = ReadWaypoint(legnav.Clone());
            else if (legnav.Name == "next")
                lh.next = legnav.ToString();
            else if (legnav.Name == "prev")
                lh.prev = legnav.ToString();
            else if (legnav.Name == "contingency")
            {
                // Each contingency element is appended to lh.emergency, which is created on first
                // use, while lh.contingency keeps only the latest one.
                lh.contingency = ReadContingency(legnav.Clone());
                if (lh.emergency == null) lh.emergency = new ContingencyList();
                lh.emergency.Add(lh.contingency);
            }
            else if (legnav.Name == "center")
                common_parser.ReadCoords(legnav, out lh.centerLat, out lh.centerLon);
            else if (legnav.Name == "direction")
                lh.direction = Leg.CharToTurnDir(legnav.ToString()[0]);
            else if (legnav.Name == "course")
            {
                // Course is stored as parsed, with no unit conversion. Numbers use the locale's
                // format provider, so with a decimal separator of "," the text "12,5" gives 12.5.
                double c = Convert.ToDouble(legnav.ToString(),common_parser.fp.LocaleInfo.fprovider);
                lh.course = c;
            }
            else if (legnav.Name == "d1")
            {
                double d = Convert.ToDouble(legnav.ToString(), common_parser.fp.LocaleInfo.fprovider);
                // Distances are converted from the locale's distanceUnits to Units.Length.m before
                // storing; the same pattern repeats for every length field below.
                lh.d1 = Utils.Units.LengthConvert(d, common_parser.fp.LocaleInfo.distanceUnits, Utils.Units.Length.m);
            }
            else if (legnav.Name == "d2")
            {
                double d = Convert.ToDouble(legnav.ToString(), common_parser.fp.LocaleInfo.fprovider);
                lh.d2 = Utils.Units.LengthConvert(d, common_parser.fp.LocaleInfo.distanceUnits, Utils.Units.Length.m);
            }
            else if (legnav.Name == "dimN")
            {
                double d = Convert.ToDouble(legnav.ToString(), common_parser.fp.LocaleInfo.fprovider);
                lh.dimN = Utils.Units.LengthConvert(d, common_parser.fp.LocaleInfo.distanceUnits, Utils.Units.Length.m);
            }
            else if (legnav.Name == "dimS")
            {
                double d = Convert.ToDouble(legnav.ToString(), common_parser.fp.LocaleInfo.fprovider);
                lh.dimS = Utils.Units.LengthConvert(d, common_parser.fp.LocaleInfo.distanceUnits, Utils.Units.Length.m);
            }
            else if (legnav.Name == "dimE")
            {
                double d = Convert.ToDouble(legnav.ToString(), common_parser.fp.LocaleInfo.fprovider);
                lh.dimE = Utils.Units.LengthConvert(d, common_parser.fp.LocaleInfo.distanceUnits, Utils.Units.Length.m);
            }
            else if (legnav.Name == "dimW")
            {
                double d = Convert.ToDouble(legnav.ToString(), common_parser.fp.LocaleInfo.fprovider);
                lh.dimW = Utils.Units.LengthConvert(d, common_parser.fp.LocaleInfo.distanceUnits, Utils.Units.Length.m);
            }
            else if (legnav.Name == "length")
            {
                double d = Convert.ToDouble(legnav.ToString(), common_parser.fp.LocaleInfo.fprovider);
                lh.length = Utils.Units.LengthConvert(d, common_parser.fp.LocaleInfo.distanceUnits, Utils.Units.Length.m); 
            }
            else if (legnav.Name == "rwyhead")
                lh.rwyhead = ReadWaypoint(legnav.Clone());
            else if (legnav.Name == "hwp1")
                lh.hwp1 = ReadWaypoint(legnav.Clone());
            else if (legnav.Name == "hwp2")
                lh.hwp2 = ReadWaypoint(legnav.Clone());
            else if (legnav.Name == "hwp3")
                lh.hwp3 = ReadWaypoint(legnav.Clone());
            else if (legnav.Name == "hwp4")
                lh.hwp4 = ReadWaypoint(legnav.Clone());
            else if (legnav.Name == "iwp")
                lh.iwp = ReadWaypoint(legnav.Clone());
            else if (legnav.Name == "idwp")
                lh.idwp = ReadWaypoint(legnav.Clone());
            else if (legnav.Name == "ibwp")
                lh.ibwp = ReadWaypoint(legnav.Clone());
            else if (legnav.Name == "ifwp")
                lh.ifwp = ReadWaypoint(legnav.Clone());
            else if (legnav.Name == "tdwp")
                lh.tdwp = ReadWaypoint(legnav.Clone());
            else if (legnav.Name == "bpwp")
                lh.bpwp = ReadWaypoint(legnav.Clone());
            else if (legnav.Name == "lawp")
                lh.lawp = ReadWaypoint(legnav.Clone());
            else if (legnav.Name == "eawp")
                lh.eawp = ReadWaypoint(legnav.Clone());
            else if (legnav.Name == "nextFrst")
                lh.nextAbortId = legnav.ToString();
            else if (legnav.Name == "dvrt-frust")
                lh.dvrtFrust = legnav.ToString();
            else if (legnav.Name == "start-op")
                lh.startOP = legnav.ToString();
            else if (legnav.Name == "der")
                lh.der = ReadWaypoint(legnav.Clone());
            else if (legnav.Name == "edwp-a")
                lh.edwp_a = ReadWaypoint(legnav.Clone());
            else if (legnav.Name == "edwp-a-min")
                lh.edwp_a_min = ReadWaypoint(legnav.Clone());
            else if (legnav.Name == "edwp-bl")
                lh.edwp_bl = ReadWaypoint(legnav.Clone());
            else if (legnav.Name == "edwp-bl-min")
                lh.edwp_bl_min = ReadWaypoint(legnav.Clone());
            else if (legnav.Name == "edwp-br")
                lh.edwp_br = ReadWaypoint(legnav.Clone());
            else if (legnav.Name == "edwp-br-min")
                lh.edwp_br_min = ReadWaypoint(legnav.Clone());
            else if (legnav.Name == "edwp-cl")
                lh.edwp_cl = ReadWaypoint(legnav.Clone());
            else if (legnav.Name == "edwp-cr")
                lh.edwp_cr = ReadWaypoint(legnav.Clone());
            else if (legnav.Name == "rda-w")
            {
                // rda-w and rda-l are lengths as well, converted the same way as d1 and the dim
                // fields.
                double d = Convert.ToDouble(legnav.ToString(), common_parser.fp.LocaleInfo.fprovider);
                lh.rda_w = Utils.Units.LengthConvert(d, common_parser.fp.LocaleInfo.distanceUnits, Utils.Units.Length.m);
            }
            else if (legnav.Name == "rda-l")
            {
                double d = Convert.ToDouble(legnav.ToString(), common_parser.fp.LocaleInfo.fprovider);
                lh.rda_l = Utils.Units.LengthConvert(d, common_parser.fp.LocaleInfo.distanceUnits, Utils.Units.Length.m);
            }
            else if (legnav.Name == "end-op")
                lh.endOP = legnav.ToString();
            else if (legnav.Name == "body")
                lh.body = ReadLegRefSequence(legnav.Clone(), "body");
            else if (legnav.Name == "upperBound")
                lh.upperBound = Convert.ToInt32(legnav.ToString(), common_parser.fp.LocaleInfo.fprovider);
            else if (legnav.Name == "first")
                lh.first = legnav.ToString();
            else if (legnav.Name == "last")
                lh.last = legnav.ToString();
            else if (legnav.Name == "cond")
                lh.nextCond = legnav.ToString();
            else if (legnav.Name == "nextCond")
                lh.nextCond = legnav.ToString();
            else if (legnav.Name == "nextList")
                lh.nextList = ReadLegRefSequence(legnav.Clone(), "nextList");
            else if (legnav.Name == "prevCond")
                lh.prevCond = legnav.ToString();
            else if (legnav.Name == "prevList")
                lh.prevList = ReadLegRefSequence(legnav.Clone(), "prevList");
            else if (legnav.Name == "dim1")
            {
                double d = Convert.ToDouble(legnav.ToString(), common_parser.fp.LocaleInfo.fprovider);
                lh.dim1 = Utils.Units.LengthConvert(d, common_parser.fp.LocaleInfo.distanceUnits, Utils.Units.Length.m);
            }
            else if (legnav.Name == "dim2")
            {
                double d = Convert.ToDouble(legnav.ToString(), common_parser.fp.LocaleInfo.fprovider);
                lh.dim2 = Utils.Units.LengthConvert(d, common_parser.fp.LocaleInfo.distanceUnits, Utils.Units.Length.m);
            }
            else if (legnav.Name == "angle")
            {
                double d = Convert.ToDouble(legnav.ToString(), common_parser.fp.LocaleInfo.fprovider);
                // Like course, the angle is stored without unit conversion.
                lh.angle = d;
            }
            else if (legnav.Name == "separation")
            {
                double d = Convert.ToDouble(legnav.ToString(), common_parser.fp.LocaleInfo.fprovider);
                lh.separation = Utils.Units.LengthConvert(d, common_parser.fp.LocaleInfo.distanceUnits, Utils.Units.Length.m);
            }
            else if (legnav.Name == "turndirection")
            {
                // Only the first character of the text goes to CharToTurnDir, so an empty value
                // throws IndexOutOfRangeException; "direction" and "turndirection" both set
                // lh.direction.
                lh.direction = Leg.CharToTurnDir(legnav.ToString()[0]);
            }
            else if (legnav.Name == "d1")
            {
                double d = Convert.ToDouble(legnav.ToString(), common_parser.fp.LocaleInfo.fprovider);
                lh.d1 = Utils.Units.LengthConvert(d, common_parser.fp.LocaleInfo.distanceUnits, Utils.Units.Length.m);
            }
            else if (legnav.Name == "d2")
            {
                double d = Convert.ToDouble(legnav.ToString(), common_parser.fp.LocaleInfo.fprovider);
                lh.d2 = Utils.Units.LengthConvert(d, common_parser.fp.LocaleInfo.distanceUnits, Utils.Units.Length.m);
            }
            else if (legnav.Name == "startAt")
            {
                // startAt is a new two-element array that ReadCoords fills through its two out
                // parameters.
                lh.startAt = new GPSCoords[2];
                common_parser.ReadCoords(legnav, out lh.startAt[0], out lh.startAt[1]);
            }
            else if (legnav.NodeType == XPathNodeType.Comment)
            {
                // Do nothing
            }
            else
            {
                // Any element name not matched above aborts the parse, so a new leg field needs
                // its own branch in this chain.
                string s = String.Format(
                  "Leg contains unexpected element: {0}.",
                  legnav.Name);
                throw new XMLFPException(s);
            }
        }

        /// <summary>
        /// Checks that the legs specified in the <see cref="Stage.initialLegs"/>
        /// field are of the correct type.
        /// </summary>
        public void CheckInitialLegs()
        {
            // Only the first stage of common_parser.fp is inspected, so during emergency parsing
            // this is the emergency plan's first stage. It runs at the end of ReadStages, after
            // UpdateReferences has been called on every stage.
            foreach (Leg l in common_parser.fp.stages[0].initialLegs)
            {
                // Only IFLeg, IRFLeg and TOLeg can open a plan; any other leg throws a plain
                // Exception rather than XMLFPException.
                if (!((l is IFLeg) || (l is IRFLeg) || (l is TOLeg)))
                {
                    throw new Exception(String.Format("Leg {0} cannot be an " + 
                        "initial flightplan leg.",l.ID));
                }
            }
        }

        /// <summary>
        /// Parses the XML flight plan into a true, full-blown <see cref="FlightPlan"/> 
        /// object.
        /// </summary>
        /// <returns>A <see cref="FlightPlan"/> instance, parsed from the strings 
        /// set using <see cref="FlightPlan.XMLFPParser.SetContent(string)"/>.</returns>
        public FlightPlan Parse()
        {
            // Order matters here: the reader from SetContent is consumed, the common parser is
            // bound to the new plan, and ReadFlightPlan fills EmergencyFileRefs before the loop
            // below walks it.
            fp = new FlightPlan();

            XPathDocument doc = new XPathDocument(reader);
            XPathNavigator nav = doc.CreateNavigator();
            common_parser = new XMLCommonParser(nav, fp);

            ReadFlightPlan(nav);  

            // Each referenced emergency file goes through the same pipeline into its own
            // FlightPlan. Retargeting common_parser and its fp makes every shared read write into
            // n_fp, while the field fp keeps the main plan that is returned. After the loop,
            // common_parser still points at the last emergency plan.
            foreach (string emergencyFile in common_parser.EmergencyFileRefs)
            {
                FlightPlan n_fp = new FlightPlan();
                // The path is used as given, so a relative path resolves against the process's
                // current directory.
                string emergencyPlan = File.ReadAllText(emergencyFile);
                SetSettings();
                SetContent(emergencyPlan);
                doc = new XPathDocument(reader);
                nav = doc.CreateNavigator();
                common_parser.SetXMLCommonParser(nav, n_fp);
                common_parser.fp = n_fp;
                ReadEmergencyFlightPlan(nav);
            }

            return fp;
        }

        /// <summary>
        /// xnav itself is advanced, not cloned, through the five locale children in this fixed
        /// order. That leaves it on groupSeparator, so the caller's next MoveToFollowing reaches
        /// Fixes. Numbers and units read later depend on these values, so Locale must come before
        /// MainFP.
        /// </summary>
        private void ReadLocale(XPathNavigator xnav)
        {
            xnav.MoveToFollowing(XPathNodeType.Element);
            common_parser.CheckLocalName(xnav, "speedUnits");
            common_parser.fp.LocaleInfo.speedUnits = Utils.Units.StrToSpeed(xnav.ToString());

            xnav.MoveToFollowing(XPathNodeType.Element);
            common_parser.CheckLocalName(xnav, "altitudeUnits");
            common_parser.fp.LocaleInfo.altitudeUnits = Utils.Units.StrToLength(xnav.ToString());

            xnav.MoveToFollowing(XPathNodeType.Element);
            common_parser.CheckLocalName(xnav, "distanceUnits");
            common_parser.fp.LocaleInfo.distanceUnits = Utils.Units.StrToLength(xnav.ToString());

            xnav.MoveToFollowing(XPathNodeType.Element);
            common_parser.CheckLocalName(xnav, "decimalSeparator");
            string nds = xnav.ToString();
            // Sets the separator on the format provider that every Convert call in this class
            // uses.
            common_parser.fp.LocaleInfo.fprovider.NumberDecimalSeparator = nds;

            xnav.MoveToFollowing(XPathNodeType.Element);
            common_parser.CheckLocalName(xnav, "groupSeparator");
            string gs = xnav.ToString();
            // A null value becomes an empty group separator.
            if (gs == null) common_parser.fp.LocaleInfo.fprovider.NumberGroupSeparator = "";
            else common_parser.fp.LocaleInfo.fprovider.NumberGroupSeparator = gs;
        }

        private bool IsValidLegType(string type)
        {
            // A missing xsi:type attribute arrives as an empty string and is rejected here with a
            // hint about the attribute name.
            if (type == "") throw new ArgumentNullException("The Leg type can't be null. Check that the attribute name is 'xsi:type', not 'type'");
            string[] validLegTypes = {
                                         "IFLeg",
                                         "IRFLeg",
                                         "TFLeg",
                                         "DFLeg",
                                         "HFLeg",
                                         "RFLeg",
                                         "LALeg",
                                         "TOLeg",
                                         "IterativeLeg",
                                         "IntersectionLeg",
                                         "BasicScanLeg",
                                         "ScanPointLeg"
                                     };

            // The type must be prefixed, as in "fp:TFLeg": "fp" must map to the flight plan
            // namespace in the root's declarations, and "TFLeg" must be in the list. Without a
            // colon, IndexOf returns -1 and Substring throws ArgumentOutOfRangeException; an
            // undeclared prefix makes the dictionary indexer throw KeyNotFoundException.
            string ns = type.Substring(0, type.IndexOf(':'));
            string lt = type.Substring(type.IndexOf(':') + 1);

            if (namespaces[ns] != xs_flightplan_ns)
                return false;
            else
                return (Array.IndexOf(validLegTypes, lt) >= 0);
        }

        private void ReadSinglePlan()
        {
            
        }

        /// <summary>
        /// Reads the contingency definition in an xnav
        /// </summary>
        /// <param name="xnav">XPathNavigator of the anchor attribute that opens a contingency definition</param>
        /// <returns>Contingency.</returns>
        private Contingency ReadContingency(XPathNavigator xnav)
        {
            // xnav starts on the contingency element and walks its children. Each of the four
            // values stays null if its child is absent, a repeated child overwrites the earlier
            // value, and any other child element throws.
            bool hasChild = xnav.MoveToFirstChild();
            string fpname = null;
            string idlegname = null;
            string type = null;
            string entrytype = null;

            while (hasChild)
            {
                if (xnav.NodeType == XPathNodeType.Element)
                {
                    if ( xnav.Name == "fp-name")
                        fpname = xnav.ToString();
                    else if ( xnav.Name == "leg-name")
                        idlegname = xnav.ToString();
                    else if ( xnav.Name == "type")
                        type = xnav.ToString();
                    else if (xnav.Name == "entry-type")
                        entrytype = xnav.ToString();
                    else
                    {
                        string s = String.Format(
                          "Waypoint contains unexpected element: {0}.",
                          xnav.Name);
                        throw new XMLFPException(s);
                    }
                }
                hasChild = xnav.MoveToNext();
            }
            Contingency c = new Contingency(
                         fpname,
                         idlegname,
                         type,
                         entrytype);
            return c;            
        }


        /// <summary>
        /// Walks the waypoint's children into locals and builds a Waypoint bound to no leg. A fix
        /// and coordinates exclude each other, which is checked when the second one appears. The
        /// fix name must already be in fp.Fixes, so the Fixes section has to be read before any
        /// leg.
        /// </summary>
        private Waypoint ReadWaypoint(XPathNavigator wpnav)
        {
            Fix f = null;
            GPSCoords c = null;
            GPSCoords planeVel = null;
            double? alt = null;
            double? spd = null;
            bool? flyover = null;

            string errHelp = "Waypoint must have fix or coordinates, not both.";

            bool hasChild = wpnav.MoveToFirstChild();
            while (hasChild)
            {
                if (wpnav.NodeType == XPathNodeType.Element)
                {
                    if (wpnav.Name == "fix")
                    {
                        if ((c != null) || (planeVel != null))
                            throw (new XMLFPException(errHelp));
                        string fn = wpnav.ToString();

                        if (common_parser.fp.Fixes.Contains(fn))
                            f = common_parser.fp.Fixes[fn];
                        else
                            throw (new XMLFPException(
                                  "Cannot find fix named '" + fn + "'."));
                    }
                    else if (wpnav.Name == "coordinates")
                    {
                        if (f != null)
                            throw (new XMLFPException(errHelp));
                        common_parser.ReadCoords(wpnav, out c, out planeVel);

                    }
                    else if (wpnav.Name == "fly-over")
                    {
                        // ValueAsBoolean follows XML Schema boolean rules; an absent fly-over
                        // element leaves flyover null, which becomes false below.
                        flyover = wpnav.ValueAsBoolean;
                        /* Valid variations of booleans:
                         * 
                         * true | false
                         * 1 | 0
                         */
                    }
                    else if (wpnav.Name == "altitude")
                    {
                        double altaux;
                        // Altitude is parsed with the locale provider and converted from the
                        // locale's altitudeUnits to Units.Length.m; speed below goes from
                        // speedUnits to Units.Speed.ms.
                        altaux = Convert.ToDouble(wpnav.ToString(), common_parser.fp.LocaleInfo.fprovider);
                        alt = Utils.Units.LengthConvert(altaux,
                          common_parser.fp.LocaleInfo.altitudeUnits, Utils.Units.Length.m);
                    }
                    else if (wpnav.Name == "speed")
                    {
                        double spdaux;
                        spdaux = Convert.ToDouble(wpnav.ToString(), common_parser.fp.LocaleInfo.fprovider);
                        spd = Utils.Units.SpeedConvert(spdaux,
                          common_parser.fp.LocaleInfo.speedUnits, Utils.Units.Speed.ms);
                    }
                    else
                    {
                        string s =  String.Format(
                          "Waypoint contains unexpected element: {0}.",
                          wpnav.Name);
                        throw new XMLFPException(s);
                    }
                }
                hasChild = wpnav.MoveToNext();
            }

            bool fo = flyover.HasValue ? flyover.Value : false;
            // With a fix, the fix overload is used. Otherwise coordinates and plane velocity are
            // passed, both null if the waypoint had neither. The (Leg)null casts select between
            // the constructor overloads.
            if (f != null)
                return new Waypoint(spd, alt, f, fo, (Leg)null);
            else
                return new Waypoint(spd, alt, c, planeVel, fo, (Leg)null);
        }


        /// <summary>
        /// Turns the space-separated text of a leg-reference element into a list of IDs. Splitting
        /// on single spaces and dropping blanks turns "L1  L2 " into ["L1", "L2"]; a tab or newline
        /// between IDs is not a separator, so those IDs stay joined in one entry.
        /// </summary>
        private ArrayList ReadLegRefSequence(XPathNavigator seqnav,
          string elemTag)
        {
            ArrayList al = new ArrayList();
            // The navigator must be on an element named elemTag; ReadLegElement always passes the
            // tag it has just matched.
            common_parser.CheckLocalName(seqnav, elemTag);

            string[] legRefs = seqnav.ToString().Split(' ');
            foreach (string legRef in legRefs)
                if (legRef.Trim() != "") al.Add(legRef.Trim());

            return al;
        }

        private void ReadStageLegs(XPathNavigator xnav, Stage curStage)
        {
            // xnav starts on the legs element; non-element children are skipped, and each element
            // child must be a leg.
            bool hasNext = xnav.MoveToFirstChild();
            while (hasNext)
            {
                if (xnav.NodeType == XPathNodeType.Element)
                {
                    // xnav is positioned at a leg element
                    common_parser.CheckLocalName(xnav, "leg");

                    // GetAttribute returns an empty string for a missing attribute, so a missing
                    // id and an empty id both fail.
                    string id = xnav.GetAttribute("id", String.Empty);
                    if (id == String.Empty)
                        throw new XMLFPException("Leg id required.");

                    // The leg type comes from the type attribute in the xs_instance_ns namespace
                    // (xsi:type), not from a plain type attribute.
                    string type = xnav.GetAttribute("type", xs_instance_ns);
                    if (!IsValidLegType(type))
                        throw new XMLFPException(type + " is not a valid leg " +
                          "type.");

                    // Leg children are gathered into a LegHelper first, and the Leg is built only
                    // once all of them are read; links to other legs such as next and prev are
                    // kept as ID strings at this point.
                    LegHelper lh = new LegHelper(id);

                    // go through leg
                    XPathNavigator legnav = xnav.Clone();
                    bool hasChild = legnav.MoveToFirstChild();
                    while (hasChild)
                    {
                        if (legnav.NodeType == XPathNodeType.Element)
                        {
                            ReadLegElement(legnav, lh);
                        }
                        hasChild = legnav.MoveToNext();
                    }

                    // CreateLeg builds a Leg of the checked type for this stage, and the result is
                    // appended to the stage.
                    curStage.Add(lh.CreateLeg(curStage, type));
                }
                hasNext = xnav.MoveToNext();
            }
        }

        /// <summary>
        /// Constrains only the first stage, where prev_type is null: its type must equal req_type,
        /// otherwise the parse fails.
        /// </summary>
        private void CheckStageInit(Stage.Type req_type, Stage.Type? prev_type,
          Stage.Type cur_type)
        {
            string error = null;
            if (prev_type == null && req_type != cur_type)
            {
                error =
                  "FP starts with an incorrect type.";
                throw new XMLFPException(error);
            }
        }

        private void CheckStageOrder(Stage.Type? pre_type,
          Stage.Type cur_type)
        {
            string error = null;

            // Predecessor rules: a passing STD chain is Taxi, TakeOff, Departure, Route, Arrival,
            // Approach, Land, Taxi, and Route, Mission, Route is also allowed in the middle. Cases
            // guarded by type "STD" do nothing for other plan types, such as the CONT set by
            // ReadEmergencyMainPlan, but the Land rule has no such guard. Types without a case
            // always pass.
            switch (cur_type)
            {
                case Stage.Type.Taxi:
                    if (pre_type != Stage.Type.Land && pre_type != null && common_parser.fp.type == "STD")
                        error = "Taxi must begin or end flight plan.";
                    break;
                case Stage.Type.TakeOff:
                    if (pre_type != Stage.Type.Taxi && common_parser.fp.type == "STD")
                        error = "TakeOff must follow Taxi stage.";
                    break;
                case Stage.Type.Departure:
                    if (pre_type != Stage.Type.TakeOff && common_parser.fp.type == "STD")
                        error =
                          "Departure must follow TakeOff stage.";
                    break;
                case Stage.Type.Route:
                    if (pre_type != Stage.Type.Departure && pre_type != Stage.Type.Mission && common_parser.fp.type == "STD")
                        error =
                          "Route must follow Departure or Mission stages.";
                    break;
                case Stage.Type.Mission:
                    if (pre_type != Stage.Type.Route && common_parser.fp.type == "STD")
                        error =
                          "Mission must follow Route stage.";
                    break;
                case Stage.Type.Arrival:
                    if (pre_type != Stage.Type.Route && common_parser.fp.type == "STD")
                        error =
                          "Arrival must follow Route stage.";
                    break;
                case Stage.Type.Approach:
                    if (pre_type != Stage.Type.Arrival && common_parser.fp.type == "STD")
                        error =
                          "Approach must follow Arrival stage.";
                    break;
                case Stage.Type.Land:
                    if (pre_type != Stage.Type.Approach)
                        error = "Land must follow Approach stage.";
                    break;
            }

            if (error != null)
                throw new XMLFPException(error);
        }

        /// <summary>
        /// Reads the main flight plan element.
        /// </summary>
        /// <param name="xnav">The xnav.</param>
        private void ReadMainPlan(XPathNavigator xnav)
        {
            // fill in id, name, description
            fp.id = xnav.GetAttribute("id", String.Empty);
            // A missing id attribute comes back as an empty string, so it fails this check the
            // same way an empty id does.
            if (fp.id == String.Empty)
                throw new XMLFPException("Flight plan id required.");

            // MoveToFollowing moves in document order, so from MainFP it steps into the first
            // child; name, description and stages must appear in exactly this order.
            xnav.MoveToFollowing(XPathNodeType.Element);
            common_parser.CheckLocalName(xnav, "name");
            fp.name = xnav.ToString();

            xnav.MoveToFollowing(XPathNodeType.Element);
            common_parser.CheckLocalName(xnav, "description");
            fp.description = xnav.ToString();

            xnav.MoveToFollowing(XPathNodeType.Element);
            common_parser.CheckLocalName(xnav, "stages");
            // Stages are read from a clone so ReadStages can walk their children without moving
            // xnav.
            ReadStages(xnav.Clone());
        }

        /// <summary>
        /// Reads the single stage localized in xnav.
        /// fp and common_parser must be initialited previously
        /// </summary>
        /// <param name="xnav">The xnav.</param>
        private void ReadStageElements(Stage s, XPathNavigator xnav)
        {
            // Works on a clone, so the caller's navigator stays on the stage element and can step
            // to the next sibling stage.
            XPathNavigator n = xnav.Clone();

            n.MoveToFollowing(XPathNodeType.Element);

            common_parser.CheckLocalName(n, "name");
            s.name = n.ToString();

            // description is optional. If the element after name is not description, n is already
            // on legs and must not move again.
            bool descriptionRead = true;
            n.MoveToFollowing(XPathNodeType.Element);

            // description is optional
            if (n.Name == "description")
                s.description = n.ToString();
            else
                descriptionRead = false;

            if (descriptionRead)
                n.MoveToFollowing(XPathNodeType.Element);
            common_parser.CheckLocalName(n, "legs");
            // Legs are read from a clone. n then moves to the next sibling, because
            // MoveToFollowing here would descend into the first leg.
            ReadStageLegs(n.Clone(), s);


            n.MoveToNext(XPathNodeType.Element);
            common_parser.CheckLocalName(n, "initialLegs");
            // Initial and final leg IDs are split on single spaces with blanks dropped, the same
            // way as in ReadLegRefSequence, and added to the stage as strings.
            string[] initialLegs = n.ToString().Split(' ');
            foreach (string initLeg in initialLegs)
                if (initLeg.Trim() != "") s.AddInitial(initLeg.Trim());

            // initialLegs holds only text, so the next element in document order is finalLegs.
            n.MoveToFollowing(XPathNodeType.Element);
            common_parser.CheckLocalName(n, "finalLegs");
            string[] finalLegs = n.ToString().Split(' ');
            foreach (string finalLeg in finalLegs)
                if (finalLeg.Trim() != "") s.AddFinal(finalLeg.Trim());
        }

        /// <summary>
        /// xnav starts on the stages element. Each stage is order-checked, read and appended to
        /// common_parser.fp.stages, which is the plan currently being filled.
        /// </summary>
        private void ReadStages(XPathNavigator xnav)
        {
            int numStages = 0;
            Stage.Type? pre_type = null;
            Stage.Type? first_type = null;
            Stage curStage = null;
            bool xnavHasNext = xnav.MoveToFirstChild();

            while (xnavHasNext)
            {
                if (xnav.NodeType == XPathNodeType.Element)
                {
                    common_parser.CheckLocalName(xnav, "stage");
                    numStages++;
                    curStage = new Stage(common_parser.fp);
			        curStage.id = xnav.GetAttribute("id", String.Empty);
                    if (curStage.id == String.Empty)
                        throw new XMLFPException("Stage id required.");

                    // After the type is set, STD plans get the predecessor check only. CONT plans
                    // must start with Approach and then follow the order rules. REACT plans must
                    // start with Route, with no further order check. Any other plan type gets no
                    // stage check.
                    curStage.type = Stage.StringToType(
                      xnav.GetAttribute("type", String.Empty));
                    /* the IDs can't be assigned as we don't know all
                     * the leg definitions yet
                     */

                    if (common_parser.fp.Type == "STD")
                    {
                        CheckStageOrder(pre_type, curStage.type);
                    } else if (common_parser.fp.Type == "CONT") {
                        CheckStageInit(Stage.Type.Approach, pre_type, curStage.type);
                        CheckStageOrder(pre_type, curStage.type);
                    } else if (common_parser.fp.Type == "REACT") {
                        CheckStageInit(Stage.Type.Route, pre_type, curStage.type);
                    }

                    if (first_type == null)
                        first_type = curStage.type;
                    // pre_type advances even for a stage skipped by ignore below, so the next
                    // stage is checked against the ignored one.
                    pre_type = curStage.type;
                    
                    string manualOnly = xnav.GetAttribute("manualOnly", String.Empty);
                    // Convert.ToBoolean accepts "true" or "false" in any letter case and throws
                    // FormatException on other text such as "1"; an absent attribute means false.
                    if (manualOnly != String.Empty)
                          curStage.manualOnly = Convert.ToBoolean(manualOnly);
                    else
                        curStage.manualOnly = false;

                    // The ignore attribute allows to create partial forward references.
                    string ignore = xnav.GetAttribute("ignore", String.Empty);
                    bool ignr = false;
                    if (ignore != String.Empty)
                        ignr = Convert.ToBoolean(ignore);
                    // An ignored stage is checked for order but is neither read nor added to the
                    // plan.
                    if (!ignr){
                        ReadStageElements(curStage, xnav);
                        common_parser.fp.stages.Add(curStage);
                    }
                }

                xnavHasNext = xnav.MoveToNext();
            }

            // Runs only after every stage has been added, so references can be resolved against
            // the complete plan; CheckInitialLegs then inspects the first stage.
            for (int i = 0; i < common_parser.fp.stages.Count; i++)
                common_parser.fp.stages[i].UpdateReferences();

            CheckInitialLegs();
        }

        private void ReadFlightPlan(XPathNavigator xnav)
        {
            // The root must be FlightPlan and must declare the flight plan namespace itself, since
            // only namespaces local to it are gathered; the map is kept for IsValidLegType.
            xnav.MoveToRoot();

            xnav.MoveToFollowing(XPathNodeType.Element);
            common_parser.CheckLocalName(xnav, "FlightPlan");

            bool xmlRightNamespace = false;
            namespaces = xnav.GetNamespacesInScope(XmlNamespaceScope.Local);
            foreach (KeyValuePair<string, string> pair in namespaces)
            {
                if (!xmlRightNamespace && pair.Value == xs_flightplan_ns)
                    xmlRightNamespace = true;
            }
            if (!xmlRightNamespace)
                throw new XMLFPException("Document not using " +
                  xs_flightplan_ns + "namespace.");

            // Sections are read in fixed order: Locale, Fixes, EmergencyPlans, MainFP. Locale
            // moves xnav itself, while Fixes and EmergencyPlans are read from clones, so xnav can
            // step to the next sibling without entering their children.
            xnav.MoveToFollowing(XPathNodeType.Element);
            common_parser.CheckLocalName(xnav, "Locale");

            ReadLocale(xnav);

            xnav.MoveToFollowing(XPathNodeType.Element);
            common_parser.CheckLocalName(xnav, "Fixes");
            common_parser.ReadFixes(xnav.Clone());

            // The list is reset here, so Parse iterates only the references found in this
            // document.
            common_parser.EmergencyFileRefs = new ArrayList();
            xnav.MoveToNext(XPathNodeType.Element);
            common_parser.CheckLocalName(xnav, "EmergencyPlans");
            common_parser.ReadEmergencyReferences(xnav.Clone());

            xnav.MoveToNext(XPathNodeType.Element);
            common_parser.CheckLocalName(xnav, "MainFP");
            // MainFP is passed without cloning; ReadMainPlan moves xnav into its children.
            ReadMainPlan(xnav);
        }

        /// <summary>
        /// Reads the main flight plan element of an emergency flight plan.
        /// fp and common_parser must be initialited previously
        /// </summary>
        /// <param name="xnav">The xnav.</param>
        private void ReadEmergencyMainPlan(XPathNavigator xnav)
        {
            // fill in id, name, description
            common_parser.fp.id = xnav.GetAttribute("id", String.Empty);
            // Like ReadMainPlan, but every field goes to common_parser.fp, the emergency plan,
            // rather than to the main plan held in fp.
            if (common_parser.fp.id == String.Empty)
                throw new XMLFPException("Flight plan id required.");

            xnav.MoveToFollowing(XPathNodeType.Element);
            common_parser.CheckLocalName(xnav, "name");
            common_parser.fp.name = xnav.ToString();
            // Emergency plans are always typed CONT, and this is set before ReadStages, so the
            // STD-only rules in CheckStageOrder are skipped for them.
            common_parser.fp.type = "CONT";

            xnav.MoveToFollowing(XPathNodeType.Element);
            common_parser.CheckLocalName(xnav, "description");
            common_parser.fp.description = xnav.ToString();
          
            xnav.MoveToFollowing(XPathNodeType.Element);
            common_parser.CheckLocalName(xnav, "stages");
            ReadStages(xnav.Clone());
        }

        /// <summary>
        /// Follows the same section order as ReadFlightPlan for a file whose root is
        /// EmergencyFlightPlan, writing everything through common_parser.fp and finishing with
        /// ReadEmergencyMainPlan.
        /// </summary>
        private void ReadEmergencyFlightPlan(XPathNavigator xnav)
        {
            xnav.MoveToRoot();

            xnav.MoveToFollowing(XPathNodeType.Element);
            common_parser.CheckLocalName(xnav, "EmergencyFlightPlan");

            bool xmlRightNamespace = false;
            // The namespace map is replaced with this document's root declarations, so leg types
            // in this file resolve against its own prefixes.
            namespaces = xnav.GetNamespacesInScope(XmlNamespaceScope.Local);
            foreach (KeyValuePair<string, string> pair in namespaces)
            {
                if (!xmlRightNamespace && pair.Value == xs_flightplan_ns)
                    xmlRightNamespace = true;
            }
            if (!xmlRightNamespace)
                throw new XMLFPException("Document not using " +
                  xs_flightplan_ns + "namespace.");

            xnav.MoveToFollowing(XPathNodeType.Element);
            common_parser.CheckLocalName(xnav, "Locale");

            ReadLocale(xnav);

            xnav.MoveToFollowing(XPathNodeType.Element);
            common_parser.CheckLocalName(xnav, "Fixes");
            common_parser.ReadFixes(xnav.Clone());

            xnav.MoveToNext(XPathNodeType.Element);
            common_parser.CheckLocalName(xnav, "EmergencyPlans");
            common_parser.ReadEmergencyReferences(xnav.Clone());

            xnav.MoveToNext(XPathNodeType.Element);
            common_parser.CheckLocalName(xnav, "MainFP");
            ReadEmergencyMainPlan(xnav);
        }
    }
}
