/*
 * Loads an identifier and one true/false flag per VAS state from an XML file found relative to the
 * running assembly. The constructor only creates the flags object, so every flag keeps its default
 * until StartReadingXML runs. That method reads the file once, node by node, and looks at text
 * content only: a text node equal to one of the known keywords selects which field to fill, and
 * the next text node that is not a keyword is written into that field. The file therefore has to
 * place each keyword as text ahead of its value, and element names play no part.
 */
using System;
using System.Xml;
using System.IO;
using System.Reflection;

namespace VirtualAutopilot
{
    public class VASSettings
    {
        public string ident;
        /// <summary>
        /// Directory of the executing assembly; the settings file is reached by climbing one level
        /// up from here.
        /// </summary>
        public string path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        public StatesResponsibilities statesResponsabilities;

        public VASSettings()
        {
            statesResponsabilities = new StatesResponsibilities();
        }
        /// <summary>
        /// Only the exact, case-sensitive text TRUE gives true. Values such as true, True or TRUE
        /// with surrounding spaces all give false, as does any other text.
        /// </summary>
        private bool Convert_toBool(String X)
        {
            if (X.Equals(@"TRUE"))
            {
                return true;
            }
            else
            {
                return false;
            }

        }
        public void StartReadingXML()
        {
            // The path uses backslash separators and goes up one directory before descending into
            // the configuration folder. If the file cannot be opened, the error surfaces as an
            // exception from the reader.
            XmlTextReader xRead = new XmlTextReader(path + @"\..\VAS\VirtualAutopilotLayer\XMLConfig\VASSettings.xml");
            // With no resolver set, the reader does not fetch external resources such as DTDs
            // referenced by the file.
            xRead.XmlResolver = null;
            // Starts empty, so any text that appears before the first keyword matches no case
            // below and is ignored.
            String Current_Element = "";

            while (xRead.Read())
            {
                
                // Element, attribute, comment and whitespace nodes are skipped. Example: a text
                // node HOLD followed by a text node TRUE sets the hold flag to true. A value that
                // is itself a keyword is taken as a keyword. An ident whose text is STOP would
                // therefore select the stop flag instead of being stored.
                if (xRead.NodeType == XmlNodeType.Text)
                {
                    //This code detects in which element we are
                    if (xRead.Value.Equals("ident")) Current_Element = "ident";
                    else
                        if (xRead.Value.Equals("STOP")) Current_Element = "STOP";
                    else
                        if (xRead.Value.Equals("CONFIGURE_CHECK")) Current_Element = "CONFIGURE_CHECK";
                    else
                        if (xRead.Value.Equals("PARKING")) Current_Element = "PARKING";
                    else
                        if (xRead.Value.Equals("AUTO_TAXI")) Current_Element = "AUTO_TAXI";
                    else
                        if (xRead.Value.Equals("MANUAL_TAXI")) Current_Element = "MANUAL_TAXI";
                    else
                        if (xRead.Value.Equals("AUTO_TAKE_OFF")) Current_Element = "AUTO_TAKE_OFF";
                    else
                        if (xRead.Value.Equals("MANUAL_TAKE_OFF")) Current_Element = "MANUAL_TAKE_OFF";
                    else
                        if (xRead.Value.Equals("WAYPOINT_NAVIGATION")) Current_Element = "WAYPOINT_NAVIGATION";
                    else
                        if (xRead.Value.Equals("MANUAL_NAVIGATION")) Current_Element = "MANUAL_NAVIGATION";
                    else
                        if (xRead.Value.Equals("DIRECTED")) Current_Element = "DIRECTED";
                    else
                        if (xRead.Value.Equals("HOLD")) Current_Element = "HOLD";
                    else
                        if (xRead.Value.Equals("LAND_PATTERN")) Current_Element = "LAND_PATTERN";
                    else
                        if (xRead.Value.Equals("AUTO_LAND")) Current_Element = "AUTO_LAND";
                    else
                        if (xRead.Value.Equals("MANUAL_LAND")) Current_Element = "MANUAL_LAND";
                    else
                        if (xRead.Value.Equals("LAND_ABORT")) Current_Element = "LAND_ABORT";
                    else
                        if (xRead.Value.Equals("SAFE_HOLD")) Current_Element = "SAFE_HOLD";
                    else
                        if (xRead.Value.Equals("SAFE_RETURN")) Current_Element = "SAFE_RETURN";
                    else
                        if (xRead.Value.Equals("SAFE_LAND")) Current_Element = "SAFE_LAND";
                    else
                        if (xRead.Value.Equals("SAFE_REACTION")) Current_Element = "SAFE_REACTION";
                    else
                        if (xRead.Value.Equals("MANUAL")) Current_Element = "MANUAL";
                    else
                        switch (Current_Element)
                        {
                            // The selected element is not reset after a value is stored. A later
                            // non-keyword text node writes the same field again, so the last one
                            // wins.
                            case "ident":
                                // The identifier is stored as the raw text, without the TRUE check
                                // used for the flags.
                                ident = xRead.Value;
                                break;

                            case "STOP":
                                // Every flag goes through Convert_toBool, so a missing or
                                // misspelled value leaves the flag false rather than raising an
                                // error.
                                statesResponsabilities.Stop_Responsibility = Convert_toBool(xRead.Value);
                                break;
                            case "CONFIGURE_CHECK":
                                statesResponsabilities.Confiure_Check_Responsibility = Convert_toBool(xRead.Value);
                                break;
                            case "PARKING":
                                statesResponsabilities.Parking_Responsibility = Convert_toBool(xRead.Value);
                                break;
                            case "AUTO_TAXI":
                                statesResponsabilities.Auto_Taxi_Responsibility = Convert_toBool(xRead.Value);
                                break;
                            case "MANUAL_TAXI":
                                statesResponsabilities.Manual_Taxi_Responsibility = Convert_toBool(xRead.Value);
                                break;
                            case "AUTO_TAKE_OFF":
                                statesResponsabilities.Auto_Take_Off_Responsibility = Convert_toBool(xRead.Value);
                                break;
                            case "MANUAL_TAKE_OFF":
                                statesResponsabilities.Manual_Take_Off_Responsibility = Convert_toBool(xRead.Value);
                                break;
                            case "WAYPOINT_NAVIGATION":
                                statesResponsabilities.Waypoint_Navigation_Responsibility = Convert_toBool(xRead.Value);
                                break;
                            case "MANUAL_NAVIGATION":
                                statesResponsabilities.Manual_Navitagion_Responsibility = Convert_toBool(xRead.Value);
                                break;
                            case "DIRECTED":
                                statesResponsabilities.Directed_Responsibility = Convert_toBool(xRead.Value);
                                break;
                            case "HOLD":
                                statesResponsabilities.Hold_Responsibility = Convert_toBool(xRead.Value);
                                break;
                            case "LAND_PATTERN":
                                statesResponsabilities.Land_Pattern_Responsibility = Convert_toBool(xRead.Value);
                                break;
                            case "AUTO_LAND":
                                statesResponsabilities.Auto_Land_Responsibility = Convert_toBool(xRead.Value);
                                break;
                            case "MANUAL_LAND":
                                statesResponsabilities.Manual_Land_Responsibility = Convert_toBool(xRead.Value);
                                break;
                            case "LAND_ABORT":
                                statesResponsabilities.Land_Abort_Responsibility = Convert_toBool(xRead.Value);
                                break;
                            case "SAFE_HOLD":
                                statesResponsabilities.Safe_Hold_Responsibility = Convert_toBool(xRead.Value);
                                break;
                            case "SAFE_RETURN":
                                statesResponsabilities.Safe_Return_Responsibility = Convert_toBool(xRead.Value);
                                break;
                            case "SAFE_LAND":
                                statesResponsabilities.Safe_Land_Responsibility = Convert_toBool(xRead.Value);
                                break;
                            case "SAFE_REACTION":
                                statesResponsabilities.Safe_Reaction_Responsibility = Convert_toBool(xRead.Value);
                                break;
                            case "MANUAL":
                                statesResponsabilities.Manual_Responsibility = Convert_toBool(xRead.Value);
                                break;
                        }
                }
            }
        }

    }
}
