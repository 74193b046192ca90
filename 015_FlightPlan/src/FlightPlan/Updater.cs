/*
 * Applies an XML flight plan update message to an existing FlightPlan in place and reports which
 * legs it touched. The constructor only wraps the update text in a reader; Update parses it into
 * an XPathDocument, creates the shared XMLCommonParser and hands a navigator to ParseUpdate, which
 * walks the Add and Change blocks under the FlightPlanUpdate root. Change blocks descend through
 * MainFP, stages, stage, legs and leg; at each leg a generic pass sets destination and links, then
 * a per-type method edits fields of the concrete leg subclass. Each level throws XMLFPException on
 * an unexpected element or an id it cannot resolve, and edits made before the throw stay applied.
 * The static UpdateCondition stands apart: it stores a condition result and returns the legs whose
 * stored result actually changed.
 */
namespace FlightPlan {
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Schema;
    using System.Collections;
	using System.Collections.Generic;
	using System.Reflection;
    using System.Xml.XPath;
    using System.Xml.Xsl;
        
    /// <summary> This class takes a XML update for a flight plan and applies it.</summary>
    public class Updater {
		
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Created once in the constructor and read through by Update, so a second Update call has
		/// no fresh input to parse.
		/// </summary>
		private XmlReader reader;
        private FlightPlan flight_plan;
        /// <summary>
        /// Assigned in Update; every private parsing method dereferences it, so none of them can
        /// run before Update has set it.
        /// </summary>
        private XMLCommonParser common_parser;
		/// <summary>
		/// Namespace of the xsi:type attribute that ChangeLegs reads first to learn the concrete
		/// leg type.
		/// </summary>
		private string xs_instance_ns = "http://www.w3.org/2001/XMLSchema-instance";
		private string xs_flightplan_ns = XMLFPParser.xs_flightplan_ns;
		/// <summary>
		/// Compared in ParseUpdate against the namespaces declared on the root element.
		/// </summary>
		private string xs_update_ns = "http://schemas.example/schema/FlightPlanUpdate/1.1";
	
		/// <summary> Constructor for the Updater class.</summary>
		public Updater(string s, FlightPlan fp) {
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.ConformanceLevel = ConformanceLevel.Document;
			settings.IgnoreWhitespace = true;
			// Skipping whitespace and comments keeps the sibling walks below on element nodes; a
			// comment reached by MoveToNext would otherwise fall into the 'Unexpected element'
			// branches and abort the update.
			settings.IgnoreComments = true;
			reader = XmlReader.Create(new StringReader(s), settings);
			flight_plan = fp;
		}
	
		/// <summary>
		/// Processes an 'Add' block, adding new fixes to the flight plan.
		/// 
		/// Modified legs are returned as a list.
		/// </summary>
		private List<Leg> ProcessAdditions(XPathNavigator xnav) {            
			List<Leg> leglist = new List<Leg>();

			// From the Add element, MoveToFollowing lands on its first descendant element and
			// MoveToNext then steps across that element's siblings, so only Fixes children are
			// accepted.
			for(bool more = xnav.MoveToFollowing(XPathNodeType.Element); more; more = xnav.MoveToNext()) {
				if(xnav.LocalName == "Fixes") {
                    // Fixes are read into the plan by the common parser; nothing is added to
                    // leglist here, so additions contribute no legs to the result.
                    common_parser.ReadFixes(xnav.Clone());
				} else {
					throw new XMLFPException("Unexpected element " + xnav.LocalName + ".");
				}
			}
			return leglist;
		}
        
		/// <summary> Processes a 'Change' element to change the destination of a leg. </summary>
		private void ChangeWaypoint(XPathNavigator xnav, Leg l) {
			common_parser.CheckLocalName(xnav, "dest");
			// Each child of dest rebuilds the whole Waypoint, so the next child starts from values
			// already updated by the previous one.
			for(bool more = xnav.MoveToFirstChild(); more; more = xnav.MoveToNext()) {
				// Current destination values are reloaded on every pass so that a child which sets
				// only one property keeps all the others.
				Fix fix = l.destination.fix;
				GPSCoords lat = l.destination.latitude;
				GPSCoords longi = l.destination.longitude;
				double? alt = l.destination.altitude;
				double? speed = l.destination.speed;
				bool flyOver = l.destination.flyOver;
				switch(xnav.LocalName) {
					// Resolved by name through the plan's fix table, replacing any
					// coordinates-based destination.
					case "fix": {
						fix = flight_plan.Fixes[xnav.ToString()];
						break;
					}
					case "coordinates": {
						common_parser.ReadCoords(xnav.Clone(), out lat, out longi);
						break;
					}
					case "fly-over": {
						flyOver = xnav.ValueAsBoolean;
						break;
					}
					// Text is parsed with the plan's number format and converted from the plan's
					// altitude units to metres; an empty element clears the altitude to null.
					case "altitude": {
						string s = xnav.ToString();
						if(s != string.Empty) {
							double d = Convert.ToDouble(s, flight_plan.LocaleInfo.fprovider);
							alt = Utils.Units.LengthConvert(d, flight_plan.LocaleInfo.altitudeUnits, Utils.Units.Length.m);
						} else {
							alt = null;
						}
						break;
					}
					// Same pattern as altitude: converted from the plan's speed units to m/s, or
					// cleared to null when empty.
					case "speed": {
						string s = xnav.ToString();
						if(s != string.Empty) {
							double d = Convert.ToDouble(s, flight_plan.LocaleInfo.fprovider);
							speed = Utils.Units.SpeedConvert(d, flight_plan.LocaleInfo.speedUnits, Utils.Units.Speed.ms);
						} else {
							speed = null;
						}
						break;
					}
					default: {
						throw new XMLFPException("Unexpected element " + xnav.LocalName + ".");
					}
				}
				// Whenever the destination carries a fix, the waypoint is built on that fix and
				// lat and longi are not used; only a fix-less destination takes the coordinates.
				if(fix != null) {
					l.destination = new Waypoint(speed, alt, fix, flyOver, l);
				} else {
					l.destination = new Waypoint(speed, alt, lat, longi, flyOver, l);
				}
			}
		}
        
		/// <summary> Processes a 'Change' element to change a RFLeg's data. </summary>
		private void ChangeRFLeg(XPathNavigator xnav, Leg l) {
			// The leg's runtime class must match the xsi:type given in the update; a mismatch
			// throws before any field is touched.
			if(!(l is RFLeg)) {
				throw new XMLFPException("Leg types do not match.");
			}
			RFLeg toChange = (l as RFLeg);
			GPSCoords lat = toChange.clatitude, longi = toChange.clongitude;
			for(bool more = xnav.MoveToFirstChild(); more; more = xnav.MoveToNext()) {
				switch(xnav.LocalName) {
					case "direction": {
						// Only the first character of the text is passed to CharToTurnDir; an
						// empty element throws IndexOutOfRangeException here.
						toChange.direction = Leg.CharToTurnDir(xnav.ToString()[0]);
						break;
					}
					case "center": {
						// Both center values are written back so the radius computation below sees
						// them.
						common_parser.ReadCoords(xnav.Clone(), out lat, out longi);
						toChange.clongitude = longi;
						toChange.clatitude = lat;
						break;
					}
					// Skipped because ChangeLegs has already applied the destination before
					// calling this method.
					case "dest": {
						break;
					}
					default: {
						if(!XMLCommonParser.IsCommonLegField(xnav.LocalName)) {
							throw new XMLFPException("Unexpected element " + xnav.LocalName + ".");
						}
						break;
					}
				}
			}
			// Recomputed as in the constructor, since the center or the destination may have changed.
			double course, az2, radius;
			// The radius is the geodesic distance from the center to the leg's current
			// destination; because ChangeLegs updates dest first, a moved destination and a moved
			// center both feed this result.
			Utils.Geodesy.geo_inverse_wgs_84(0, toChange.clatitude.AsDouble(), toChange.clongitude.AsDouble(), l.destination.latitude.AsDouble(), l.destination.longitude.AsDouble(), out course, out az2, out radius);
			toChange.radius = radius;
		}

		/// <summary> Processes a 'Change' element to change an iterative leg's data. </summary>
		private void ChangeIterativeLeg(XPathNavigator xnav, Leg l) {
			if(!(l is IterativeLeg)) {
				throw new XMLFPException("Leg types do not match.");
			}
			IterativeLeg toChange = (l as IterativeLeg);
			for(bool more = xnav.MoveToFirstChild(); more; more = xnav.MoveToNext()) {
				switch(xnav.LocalName) {
					// A non-empty id must resolve to an existing leg or the update throws; an
					// empty element clears the reference to null.
					case "first": {
						if(xnav.ToString() != string.Empty) {
							Leg next = flight_plan.FindLeg(xnav.ToString());
							if(next == null) {
								string message = "Next leg (" + xnav.ToString() + ") not found.";
								throw new XMLFPException(message);
							}
							toChange.first = next;
						} else {
							toChange.first = null;
						}
						break;
					}
					// Same rule as first: an empty value clears last, an unknown id throws.
					case "last": {
						if(xnav.ToString() != string.Empty) {
							Leg prev = flight_plan.FindLeg(xnav.ToString());
							if(prev == null) {
								string message = "Next leg (" + xnav.ToString() + ") not found.";
								throw new XMLFPException(message);
							}
							toChange.last = prev;
						} else {
							toChange.last = null;
						}
						break;
					}
					case "upperBound": {
						toChange.upperBound = Convert.ToInt32(xnav.ToString());
						break;
					}
					default: {
						if(!XMLCommonParser.IsCommonLegField(xnav.LocalName)) {
							throw new XMLFPException("Unexpected element " + xnav.LocalName + ".");
						}
						break;
					}
				}
			}
		}

		/// <summary> Processes a 'Change' element to change a HFLeg's data. </summary>
		private void ChangeHFLeg(XPathNavigator xnav, Leg l) {
			// Same type guard as the other Change methods: the target must really be an HFLeg.
			if(!(l is HFLeg)) {
				throw new XMLFPException("Leg types do not match.");
			}
			HFLeg toChange = (l as HFLeg);
			for(bool more = xnav.MoveToFirstChild(); more; more = xnav.MoveToNext()) {
				switch(xnav.LocalName) {
					case "course": {
						toChange.course = Convert.ToDouble(xnav.ToString(), flight_plan.LocaleInfo.fprovider);
						break;
					}
					case "direction": {
						toChange.direction = Leg.CharToTurnDir(xnav.ToString()[0]);
						break;
					}
					// d1 and d2 are read in the plan's distance units and stored in metres.
					case "d1": {
						double d1 = Convert.ToDouble(xnav.ToString(), flight_plan.LocaleInfo.fprovider);
						toChange.d1 = Utils.Units.LengthConvert(d1, flight_plan.LocaleInfo.distanceUnits, Utils.Units.Length.m);
						break;
					}
					case "d2": {
						double d2 = Convert.ToDouble(xnav.ToString(), flight_plan.LocaleInfo.fprovider);
						toChange.d2 = Utils.Units.LengthConvert(d2, flight_plan.LocaleInfo.distanceUnits, Utils.Units.Length.m);
						break;
					}
					case "upperBound": {
						toChange.upperBound = Convert.ToInt32(xnav.ToString(), flight_plan.LocaleInfo.fprovider);
						break;
					}
					case "cond": {
                        // A new condition object would start without a result, so the result is
                        // copied from the first leg that already uses this condition id, looked up
                        // before this leg gets the new object.
                        ArrayList condDependants = flight_plan.FindCondition(xnav.ToString());
                        // Stays null when no leg uses this condition id yet, in which case the new
                        // condition starts without a result.
                        Condition origCond = null;
                        if(condDependants.Count > 0) {
                            // The condition sits in a different field for each leg kind; a
                            // dependant of any other kind stops the update.
                            Leg l2 = condDependants[0] as Leg;
                            if(l2 is HFLeg) {
                                origCond = (condDependants[0] as HFLeg).cond;
                            } else if(l2 is IntersectionLeg) {
                                origCond = (condDependants[0] as IntersectionLeg).nextCond;
                            } else if(l2 is IterativeLeg) {
                                origCond = (condDependants[0] as IterativeLeg).cond;
                            } else if(l2 is TOLeg) {
                                origCond = (condDependants[0] as TOLeg).endOP;
                            } else {
                                throw new XMLFPException("Unable to get condition");
                            }
                        }
						toChange.cond = new Condition(xnav.ToString());
                        if(origCond != null && origCond.HasResult())
                            toChange.cond.SetResult(origCond.GetResult());
						break;
					}
					default: {
						if(!XMLCommonParser.IsCommonLegField(xnav.LocalName)) {
							throw new XMLFPException("Unexpected element " + xnav.LocalName + ".");
						}
						break;
					}
				}
			}
		}

		/// <summary> Processes a 'Change' block to change a ScanPointLeg's data. </summary>
		private void ChangeScanPointLeg(XPathNavigator xnav, Leg l) {
			// Requires a ScanPoint instance even though the update names the type ScanPointLeg.
			if(!(l is ScanPoint)) {
				throw new XMLFPException("Leg types do not match.");
			}
			ScanPoint toChange = (l as ScanPoint);
			for(bool more = xnav.MoveToFirstChild(); more; more = xnav.MoveToNext()) {
				switch(xnav.LocalName) {
					case "course": {
						toChange.course = Convert.ToDouble(xnav.ToString(), flight_plan.LocaleInfo.fprovider);
						break;
					}
					case "d1": {
						double d1 = Convert.ToDouble(xnav.ToString(), flight_plan.LocaleInfo.fprovider);
						toChange.d1 = Utils.Units.LengthConvert(d1, flight_plan.LocaleInfo.distanceUnits, Utils.Units.Length.m);
						break;
					}
					case "d2": {
						double d2 = Convert.ToDouble(xnav.ToString(), flight_plan.LocaleInfo.fprovider);
						toChange.d2 = Utils.Units.LengthConvert(d2, flight_plan.LocaleInfo.distanceUnits, Utils.Units.Length.m);
						break;
					}
					default: {
						if(!XMLCommonParser.IsCommonLegField(xnav.LocalName)) {
							throw new XMLFPException("Unexpected element " + xnav.LocalName + ".");
						}
						break;
					}
				}
			}
		}

		/// <summary> Processes a 'Change' block to change a BasicScanLeg's data. </summary>
		private void ChangeBasicScanLeg(XPathNavigator xnav, Leg l) {
			if(!(l is BasicScan)) {
				throw new XMLFPException("Leg types do not match.");
			}
			BasicScan toChange = (l as BasicScan);
			for(bool more = xnav.MoveToFirstChild(); more; more = xnav.MoveToNext()) {
				switch(xnav.LocalName) {
					case "startAt": {
						// An empty startAt element clears the start point to null; otherwise a
						// fresh two-element array receives latitude at index 0 and longitude at
						// index 1.
						if(xnav.ToString() != null && xnav.ToString() != string.Empty) {
							toChange.startAt = new GPSCoords[2];
							common_parser.ReadCoords(xnav, out toChange.startAt[0], out toChange.startAt[1]);
						} else {
							toChange.startAt = null;
						}
						break;
					}
					case "dim1": {
						double dim1 = Convert.ToDouble(xnav.ToString(), flight_plan.LocaleInfo.fprovider);
						toChange.dim1 = Utils.Units.LengthConvert(dim1, flight_plan.LocaleInfo.distanceUnits, Utils.Units.Length.m);
						break;
					}
					case "dim2": {
						double dim2 = Convert.ToDouble(xnav.ToString(), flight_plan.LocaleInfo.fprovider);
						toChange.dim2 = Utils.Units.LengthConvert(dim2, flight_plan.LocaleInfo.distanceUnits, Utils.Units.Length.m);
						break;
					}
					// Unlike the length fields, the angle is stored exactly as parsed, with no
					// unit conversion.
					case "angle": {
						double angle = Convert.ToDouble(xnav.ToString(), flight_plan.LocaleInfo.fprovider);
						toChange.angle = angle;
						break;
					}
					// separation, like dim1, dim2, d1 and d2, is converted from the plan's
					// distance units to metres.
					case "separation": {
						double separation = Convert.ToDouble(xnav.ToString(), flight_plan.LocaleInfo.fprovider);
						toChange.separation = Utils.Units.LengthConvert(separation, flight_plan.LocaleInfo.distanceUnits, Utils.Units.Length.m);
						break;
					}
					case "turndirection": {
						toChange.turndirection = Leg.CharToTurnDir(xnav.ToString()[0]);
						break;
					}
					case "d1": {
						double d1 = Convert.ToDouble(xnav.ToString(), flight_plan.LocaleInfo.fprovider);
						toChange.d1 = Utils.Units.LengthConvert(d1, flight_plan.LocaleInfo.distanceUnits, Utils.Units.Length.m);
						break;
					}
					case "d2": {
						double d2 = Convert.ToDouble(xnav.ToString(), flight_plan.LocaleInfo.fprovider);
						toChange.d2 = Utils.Units.LengthConvert(d2, flight_plan.LocaleInfo.distanceUnits, Utils.Units.Length.m);
						break;
					}
					default: {
						if(!XMLCommonParser.IsCommonLegField(xnav.LocalName)) {
							throw new XMLFPException("Unexpected element " + xnav.LocalName + ".");
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Processes a 'Change' block to change the data for one or multiple legs in the flight plan.
		/// 
		/// Returns a list of Legs that could be changed and whose data has been updated.
		/// </summary>
		private List<Leg> ChangeLegs(XPathNavigator xnav) {
			List<Leg> modified = new List<Leg>();
            // Each element under legs must be a leg naming an existing leg through targetId.
            common_parser.CheckLocalName(xnav, "legs");
			for(bool more = xnav.MoveToFirstChild(); more; more = xnav.MoveToNext()) {
                common_parser.CheckLocalName(xnav, "leg");
                string legId = xnav.GetAttribute("targetId", string.Empty);
				if(legId == string.Empty) {
					throw new XMLFPException("targetId not found.");
				}
				Leg toChange = flight_plan.FindLeg(legId);
				if(toChange == null) {
					throw new XMLFPException("Leg " + legId + " not found");
				}
				// The xsi:type attribute is preferred and a plain unqualified type attribute is
				// the fallback; one of them must be present.
				string type = xnav.GetAttribute("type", xs_instance_ns);
				if(type == string.Empty) type = xnav.GetAttribute("type", string.Empty);
				if(type == string.Empty) {
					throw new XMLFPException("Leg type not specified.");
				}
				// Any namespace prefix is dropped, so 'fp:RFLeg' and 'RFLeg' both select the RFLeg
				// case below.
				int colpos = type.IndexOf(':');
				if(colpos >= 0) type = type.Substring(colpos + 1);
				// The leg is recorded before any edits, so it is returned even when the update
				// changes nothing on it.
				modified.Add(toChange);
				XPathNavigator xnav2 = xnav.Clone();
				// First pass over the children applies only dest, next and prev, which every leg
				// type shares; other children are left for the type-specific method.
				for(bool more2 = xnav2.MoveToFirstChild(); more2; more2 = xnav2.MoveToNext()) {
					switch(xnav2.LocalName) {
						case "dest": {
							this.ChangeWaypoint(xnav2.Clone(), toChange);
                            break;
						}
						case "next": {
							// An empty next element unlinks the leg; a non-empty id that does not
							// resolve throws.
							string nextId = xnav2.ToString();
							if(nextId != string.Empty) {
								Leg next = flight_plan.FindLeg(nextId);
								if(next == null) {
									string message = "Next leg (" + nextId + ") not found.";
									throw new XMLFPException(message);
								}
								toChange.next = next;
							} else {
								toChange.next = null;
							}
							break;
						}
						case "prev": {
							string prevId = xnav2.ToString();
							if(prevId != string.Empty) {
								Leg prev = flight_plan.FindLeg(prevId);
								if(prev == null) {
									string message = "Previous leg (" + prevId + ") not found.";
									throw new XMLFPException(message);
								}
								toChange.prev = prev;
							} else {
								toChange.prev = null;
							}
							break;
						}
					}
				}
				// Second pass, on a fresh clone of the leg element: the method for the declared
				// type edits that subclass's own fields.
				switch(type) {
					// For these four types only dest, next and prev from the first pass take
					// effect, and the remaining children are not examined.
					case "IFLeg": {
						break;
					}
					case "DFLeg": {
						break;
					}
					case "TFLeg": {
						break;
					}
					case "IntersectionLeg": {
						break;
					}
					case "RFLeg": {
						ChangeRFLeg(xnav.Clone(), toChange);
						break;
					}
					case "IterativeLeg": {
						ChangeIterativeLeg(xnav.Clone(), toChange);
						break;
					}
					case "HFLeg": {
						ChangeHFLeg(xnav.Clone(), toChange);
						break;
					}
					case "ScanPointLeg": {
						ChangeScanPointLeg(xnav.Clone(), toChange);
						break;
					}
					case "BasicScanLeg": {
						ChangeBasicScanLeg(xnav.Clone(), toChange);
						break;
					}
					default: {
						throw new XMLFPException("Unkown leg type " + type + ".");
					}
				}
			}
			return modified;
		}

		/// <summary>
		/// Processes a 'Change' block to change the data for the flight plan's stages and the flight plan itself.
		/// 
		/// Returns a list of changed (and returned) legs.
		/// </summary>
		private List<Leg> ChangeStages(XPathNavigator xnav) {
            List<Leg> modified = new List<Leg>();
			// The navigator must be on stages; each child stage is matched to an existing stage
			// through targetId.
			common_parser.CheckLocalName(xnav, "stages");
			for(bool more = xnav.MoveToFirstChild(); more; more = xnav.MoveToNext()) {
				common_parser.CheckLocalName(xnav, "stage");
				string stageId = xnav.GetAttribute("targetId", string.Empty);
				if(stageId == string.Empty) {
					throw new XMLFPException("targetId not found.");
				}
				Stage toChange = flight_plan.FindStage(stageId);
				if(toChange == null) {
					throw new XMLFPException("Stage " + stageId + " not found");
				}
				// The clone walks this stage's children while xnav keeps its place for moving on
				// to the next stage.
				XPathNavigator xnav2 = xnav.Clone();
				for(bool more2 = xnav2.MoveToFirstChild(); more2; more2 = xnav2.MoveToNext()) {
					switch(xnav2.LocalName) {
						case "name": {
							toChange.name = xnav2.ToString();
							break;
						}
						case "description": {
							toChange.description = xnav2.ToString();
							break;
						}
						// Legs changed inside any stage are collected into one list for the
						// caller.
						case "legs": {
							modified.AddRange(ChangeLegs(xnav2.Clone()));
							break;
						}
						case "initialLegs": {
							// Ids are split on single spaces and replace the current list
							// completely; an empty element gives one empty id and a double space
							// gives an empty entry, both still passed to AddInitial.
							string[] initialIds = xnav2.ToString().Split(' ');
							toChange.ClearInitials();
							foreach(string initialId in initialIds) {
								toChange.AddInitial(initialId);
							}
							break;
						}
						case "finalLegs": {
							string[] finalIds = xnav2.ToString().Split(' ');
							// Same replace-all rule as initialLegs, applied to the final legs.
							toChange.ClearFinals();
							foreach(string finalId in finalIds) {
								toChange.AddFinal(finalId);
							}
							break;
						}
						default: {
							throw new XMLFPException("Unexpected element " + xnav2.LocalName + ".");
						}
					}
				}
			}
			return modified;
		}

		
		/// <summary>
		/// Processes a 'Change' block to change the top-level information of the flight plan.
		/// 
		/// Returns a list that may be empty but will not be null.
		/// </summary>
		private List<Leg> ChangeFlightPlan(XPathNavigator xnav) {
			List<Leg> modified = new List<Leg>();
			// The update must name this exact plan through targetId; any other id throws before
			// anything is changed.
			string idref = xnav.GetAttribute("targetId", string.Empty);
			if(idref == string.Empty) {
				throw new XMLFPException("targetId not found.");
			} else if(idref != flight_plan.id) {
				throw new XMLFPException("targetId does not match flight plan id.");
			}
			// Walks the children of MainFP; the name and description text replaces the plan's
			// values.
			for(bool more = xnav.MoveToFollowing(XPathNodeType.Element); more; more = xnav.MoveToNext()) {
				switch(xnav.LocalName) {
					case "name": {
						flight_plan.name = xnav.ToString();
						break;
					}
					case "description": {
						flight_plan.description = xnav.ToString();
						break;
					}
					case "stages": {
						// The result is the leg list coming back from the stages block.
						modified = ChangeStages(xnav.Clone());
						break;
					}
					default: {
						throw new XMLFPException("Unexpected element " + xnav.LocalName + ".");
					}
				}
			}
			return modified;
		}
	
		/// <summary>
		/// Processes a 'Change' block to change flight plan and leg information.
		/// 
		/// Changed legs are added to the returned list.
		/// </summary>
		private List<Leg> ProcessChanges(XPathNavigator xnav) {
			List<Leg> modified = new List<Leg>();
			for(bool more = xnav.MoveToFollowing(XPathNodeType.Element); more; more = xnav.MoveToNext()) {
				// Only MainFP blocks are accepted inside a Change.
				if(xnav.LocalName == "MainFP") {
					modified = ChangeFlightPlan(xnav.Clone());
				} else {
					throw new XMLFPException("Unexpected element " + xnav.LocalName + ".");
				}
			}
			return modified;
		}
	
		/// <summary>
		/// Parses and processes the update. It returns a list of changed Legs or an empty list if there are none.
		/// </summary>
		private Leg[] ParseUpdate(XPathNavigator xnav) {
			//get main element
			xnav.MoveToRoot();
			// Moves from the document root to the first element, which must be FlightPlanUpdate.
			xnav.MoveToFollowing(XPathNodeType.Element);
			common_parser.CheckLocalName(xnav, "FlightPlanUpdate");
			bool defaultNS = false;
			// Only namespaces declared on the root element itself are inspected.
			IDictionary<string, string> nsdict = xnav.GetNamespacesInScope(System.Xml.XmlNamespaceScope.Local);
			foreach(var item in nsdict) {
				if(!defaultNS && item.Value == xs_update_ns) {
					defaultNS = true;
				}
			}
			List<Leg> modifiedLegs = new List<Leg>();
            // From the root, MoveToFollowing lands on its first child element and MoveToNext then
            // visits that element's siblings, each of which must be Add or Change.
            for(bool more = xnav.MoveToFollowing(XPathNodeType.Element); more; more = xnav.MoveToNext()) {
                if(xnav.LocalName == "Add") {
                    modifiedLegs.AddRange(ProcessAdditions(xnav.Clone()));
                } else if(xnav.LocalName == "Change") {
                    modifiedLegs.AddRange(ProcessChanges(xnav.Clone()));
                } else {
                    throw new XMLFPException("Unexpected element.");
                }
            }
			List<Leg> aux = new List<Leg>();
			// A leg changed by several blocks appears once, in the order first seen; for example
			// [A, B, A] becomes [A, B].
			foreach(Leg l in modifiedLegs) if(!aux.Contains(l)) aux.Add(l);
			Leg[] result = new Leg[aux.Count];
			aux.CopyTo(result);
			return result;
		}
		
		/// <summary>
		/// Updates the flight plan from this update message.
		/// 
		/// This method returns an array of Leg containing the legs that were changed by the update.
		/// </summary>
		public Leg[] Update() {
			XPathDocument doc = new XPathDocument(reader);
			XPathNavigator xnav = doc.CreateNavigator();
            // The common parser shares this navigator's document and the target plan, and must
            // exist before ParseUpdate runs.
            common_parser = new XMLCommonParser(xnav, flight_plan);
			return this.ParseUpdate(xnav);
		}

		/// <summary>
		/// Stores result res on every leg that depends on condition condid and returns only the
		/// legs whose stored result was different or missing.
		/// </summary>
		public static Leg[] UpdateCondition(string condid, int res, FlightPlan fp) {
			// The legs that FindCondition returns are filtered in place below, and what remains
			// becomes the result.
			ArrayList legsToCheck = fp.FindCondition(condid);
			Leg[] legsUpdated = new Leg[legsToCheck.Count];
			// Unchanged legs are packed at the front of this array in order, leaving nulls after
			// them.
			for(int i = 0; i < legsUpdated.Length; i++) legsUpdated[i] = null;
			int curUpdated = 0;
			foreach(object o in legsToCheck) {
				Leg l = (Leg)o;
				Condition cond;
				if(l is IterativeLeg) {
					cond = (l as IterativeLeg).cond;
				} else if(l is IntersectionLeg) {
					cond = (l as IntersectionLeg).nextCond;
				} else if(l is HFLeg) {
					cond = (l as HFLeg).cond;
				} else if(l is TOLeg) {
					cond = (l as TOLeg).endOP;
				} else {
					cond = null; // isn't supposed to happen
				}
                if(cond != null) log.Debug(string.Format("Updating leg {0} because it depends on condition {1}.", l.id, cond.CondId));
				bool needToUpdate = true;
				// A leg is left unchanged only when its condition already holds exactly res; a
				// missing result counts as a change.
				if(cond != null && cond.HasResult() && cond.GetResult() == res) {
					needToUpdate = false;
				}
				if(needToUpdate) {
					cond.SetResult(res);
				} else {
					// Unchanged legs are stored here so they can be taken out of the result
					// afterwards.
					legsUpdated[curUpdated] = l;
					curUpdated++;
				}
			}
			// Because the unchanged legs are packed first, the first null marks the end of them
			// and stops the loop.
			foreach(Leg l in legsUpdated) {
				if(l != null) {
					legsToCheck.Remove(l);
				} else {
					break;
				}
			}
			// For example, with res = 1 and three legs holding 1, no result and 1, the first and
			// third are removed and only the second is returned.
			Leg[] result = new Leg[legsToCheck.Count];
			legsToCheck.CopyTo(result);
			return result;
		}
		
    }
}
