/*
 * Collects the values parsed for one leg element in public fields, then either builds a new leg
 * from them or copies them onto an existing one. A caller sets whichever fields it found. It then
 * calls CreateLeg with the element's type name, which checks that the fields that type needs are
 * present and passes them to the matching leg constructor. Or it calls UpdateLeg, which uses
 * reflection to copy every set field onto a leg through the name mapping in update_table. The
 * table is built in the constructor, so UpdateLeg depends on a helper made through it.
 */
using System;
using System.Collections;
using log4net;
using System.Reflection;

namespace FlightPlan
{
  /// <summary>
  //  Helper class to accumulate the fields extracted from an element <Leg>
  //  as we found them.
  //  Then, the fields or a few of them are used to create an instance
  //  of a Leg class.
  /// </summary>

  public class LegHelper
  {
    /// <summary>
    /// Every branch of CreateLeg requires id, and UpdateLeg skips it, so a leg's id is never
    /// overwritten by an update.
    /// </summary>
    public string id;
    public Waypoint destination;
    public string next;
    public string prev;
    public ContingencyList emergency;
    public Contingency contingency;
    public GPSCoords centerLat;
    public GPSCoords centerLon;
    /// <summary>
    /// Nullable so that an absent value can be told apart from zero; CreateLeg tests HasValue for
    /// the types that need it, and UpdateLeg sees an unset one as null and skips it.
    /// </summary>
    public Leg.TurnDir? direction;
    public Waypoint rwyhead;
    public double? length;
    public Waypoint hwp1;
    public Waypoint hwp2;
    public Waypoint hwp3;
    public Waypoint hwp4;
    public Waypoint iwp;
    public Waypoint idwp;
    public Waypoint ibwp;
    public Waypoint ifwp;
    public Waypoint tdwp;
    public Waypoint bpwp;
    public Waypoint lawp;
    public Waypoint eawp;
    public string nextAbortId;
    public string dvrtFrust;
    public string startOP;
    public Waypoint der;
    public Waypoint edwp_a;
    public Waypoint edwp_a_min;
    public Waypoint edwp_bl;
    public Waypoint edwp_bl_min;
    public Waypoint edwp_br;
    public Waypoint edwp_br_min;
    public Waypoint edwp_cl;
    public Waypoint edwp_cr;
    public double? rda_w;
    public double? rda_l;
    public string endOP;
    public double? dimN;
    public double? dimS;
    public double? dimE;
    public double? dimW;
    public double? course;
    public double? d1;
    public double? d2;
    public string first;
    public string last;
    /// <summary>
    /// HFLeg treats a missing value as 1; IterativeLeg requires it and rejects negatives, so 0 is
    /// accepted there.
    /// </summary>
    public int? upperBound;
    public System.Collections.ArrayList body;  // of Legs
    public string nextCond;
    public System.Collections.ArrayList nextList;
    public string prevCond;
    public System.Collections.ArrayList prevList;
    public double? dim1;
    public double? dim2;
    public double? angle;
    public double? separation;
    public GPSCoords[] startAt;
    /// <summary>
    /// This field is private and static, so the GetFields call in UpdateLeg never lists it as a
    /// field to copy.
    /// </summary>
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


    /// <summary>
    /// id may be null here, but every CreateLeg branch then throws.
    /// </summary>
    public LegHelper(string id)
    {
      // Each row maps a helper field name and a leg's runtime class name to the label passed to
      // Leg.SetField; only DFLeg, BasicScan and ScanPoint have rows, so only legs of those classes
      // can receive updated values.
      update_table = new String[,]
      {
        { "destination",  "DFLeg",    "destination"   },
        { "dim1",         "BasicScan","dim1"          },
        { "dim2",         "BasicScan","dim2"          },
        { "angle",        "BasicScan","angle"         },
        { "separation",   "BasicScan","separation"    },
        { "startAt",      "BasicScan","startAt"       },
        { "destination",  "ScanPoint","destination"   },
        { "course",       "ScanPoint","course"        },
        { "d1",           "ScanPoint","d1"            },
        { "d2",           "ScanPoint","d2"            }
      };
      this.id = id;
    }

    public Leg CreateLeg(Stage stg, string type)
    {
      // Receive the type and strip away the namespace if any.
      type = type.Substring(type.IndexOf(':') + 1);
      // One message is shared by every requirement check below; with no colon, IndexOf gives -1
      // and the whole name is kept, while "fp:RFLeg" becomes "RFLeg".
      String errMsg = "Insufficient or inconsistent data for creating " + type
                      + " leg named " + this.id + ".";

      // Each branch checks only what its constructor needs; optional values such as next, prev and
      // emergency are passed as they are, possibly null.
      if (type == "IFLeg")
      {
        // check we have enough data for building the Leg
        if (this.id == null || this.destination == null)
        {
          throw new XMLFPException(errMsg);
        }
        return new IFLeg(stg, this.id, this.destination, this.next, this.prev, this.emergency);
      }
      else if (type == "TFLeg" || type == "DFLeg")
      {
        // check we have enough data for building the Leg
        if (this.id == null || this.destination == null)
        {
          throw new XMLFPException(errMsg);
        }
        // TFLeg and DFLeg have the same requirements and arguments and differ only in the class
        // built.
        if (type == "TFLeg")
          return new TFLeg(stg, this.id, this.destination, this.next, this.prev, this.emergency);
        else
          return new DFLeg(stg, this.id, this.destination, this.next, this.prev, this.emergency);

      }
      else if (type == "RFLeg")
      {
        // check we have enough data for building the Leg
        if (this.id == null || this.destination == null
            || this.centerLat == null || this.centerLon == null || !this.direction.HasValue)
        {
          throw new XMLFPException(errMsg);
        }
        return new RFLeg(stg, this.id, this.destination, this.next, this.prev, this.emergency,
                        this.centerLat, this.centerLon, this.direction.Value);
      }
      else if (type == "HFLeg")
      {
        // check we have enough data for building the Leg
        if (this.id == null || this.destination == null
            || !this.d1.HasValue || !this.d2.HasValue  || !this.direction.HasValue
            || !this.course.HasValue)
        {
          throw new XMLFPException(errMsg);
        }
        // A helper with no upperBound builds an HFLeg with 1 as the bound; an upperBound of 4 is
        // passed as 4.
        return new HFLeg(stg, this.id, this.destination, this.next, this.prev, this.emergency,
                        this.course.Value, this.direction.Value,
                        this.d1.Value, this.d2.Value, (!this.upperBound.HasValue) ? 1 : this.upperBound.Value,
                        this.nextCond);
      }
      else if (type == "LALeg")
      {
        // check we have enough data for building the Leg
        if (this.id == null || this.rwyhead == null || !this.course.HasValue
            || !this.length.HasValue || this.hwp1 == null || this.hwp2 == null
            || this.hwp3 == null || this.hwp4 == null || this.iwp == null
            || this.idwp == null || this.ibwp == null || this.ifwp == null
            || this.tdwp == null || this.bpwp == null || this.lawp == null
            || this.eawp == null || this.dvrtFrust == null || this.startOP == null)
        {
          throw new XMLFPException(errMsg);
        }
        // destination and nextAbortId are passed without being checked and may be null; all the
        // other arguments were required above.
        return new LALeg(stg, this.id, this.destination, this.next, this.prev,
                          this.emergency, this.rwyhead, this.course.Value, this.length.Value,
                          this.hwp1, this.hwp2, this.hwp3, this.hwp4,
                          this.iwp, this.idwp, this.ibwp, this.ifwp,
                          this.tdwp, this.bpwp, this.lawp, this.eawp,
                          this.nextAbortId, this.dvrtFrust, this.startOP);
      }
      else if (type == "TOLeg")
      {
        // check we have enough data for building the Leg
        if (this.id == null || this.rwyhead == null || !this.course.HasValue
            || !this.length.HasValue || this.der == null || this.edwp_a == null
            || this.edwp_a_min == null || this.edwp_bl == null
            || this.edwp_bl_min == null || this.edwp_br == null
            || this.edwp_br_min == null || this.edwp_cl == null || this.edwp_cr == null
            || !this.rda_w.HasValue || !this.rda_l.HasValue || this.endOP == null)
        {
          throw new XMLFPException(errMsg);
        }
        // TOLeg receives both next and nextList.
        return new TOLeg(stg, this.id, this.destination, this.next, this.prev,
			              this.emergency, this.rwyhead, this.course.Value, this.length.Value,
			              this.der, this.edwp_a,
                    this.edwp_a_min, this.edwp_bl, this.edwp_bl_min,
				            this.edwp_br, this.edwp_br_min, this.edwp_cl,
                    this.edwp_cr, this.rda_w.Value, this.rda_l.Value,
				            this.nextList, this.endOP);
      }
      else if (type == "IRFLeg")
      {
        // check we have enough data for building the Leg
        if (this.id == null || this.destination == null
            || !this.dimN.HasValue || !this.dimS.HasValue
            || !this.dimE.HasValue || !this.dimW.HasValue || !this.course.HasValue)
        {
          throw new XMLFPException(errMsg);
        }
        return new IRFLeg(stg, this.id, this.destination, this.next, this.prev,
			                      this.emergency, this.course.Value,
                            this.dimN.Value, this.dimS.Value, this.dimE.Value, this.dimW.Value);

      }
      else if (type == "IterativeLeg")
      {
        // check we have enough data for building the Leg
        if (this.id == null || this.first == null || this.last == null
            || !this.upperBound.HasValue || this.upperBound.Value < 0
            || this.body.Count <= 0)
        {
          // Reached when first or last is missing, upperBound is missing or negative, or body is
          // empty; an upperBound of 0 passes the check.
          throw new XMLFPException(errMsg);
        }
        // IterativeLeg takes no destination; the helper's body list reference is handed over.
        return new IterativeLeg(stg, this.id, this.next, this.prev, this.emergency,
					                      this.body, this.upperBound.Value, this.nextCond, this.first, this.last);

      }
      else if (type == "IntersectionLeg")
      {
        // check we have enough data for building the Leg
        if (this.id == null)
        {
          throw new XMLFPException(errMsg);
        }
        // Only id is required, so destination and both condition lists may be null.
        return new IntersectionLeg(stg, this.id, this.destination, this.next, this.prev,
					                        this.emergency, this.nextCond, this.nextList,
					                        this.prevCond, this.prevList);
      }
      else if (type == "BasicScanLeg")
      {
        // check we have enough data for building the Leg
        if (this.id == null || this.destination == null
            || !this.dim1.HasValue || !this.dim2.HasValue
            || !this.angle.HasValue || !this.separation.HasValue)
        {
          throw new XMLFPException(errMsg);
        }
        // The type name BasicScanLeg builds a BasicScan object, which is why update_table names
        // BasicScan; direction, d1, d2 and startAt are optional and passed as nullable values.
        return new BasicScan(stg, this.id, this.destination, this.next, this.prev,
			                        this.emergency, this.dim1.Value, this.dim2.Value, this.angle.Value,
			                        this.separation.Value, this.direction, this.d1, this.d2, this.startAt);
      }
      else if (type == "ScanPointLeg")
      {
        // check we have enough data for building the Leg
        if (this.id == null || this.destination == null
            || !this.d1.HasValue || !this.d2.HasValue || !this.course.HasValue)
        {
          throw new XMLFPException(errMsg);
        }
        // The type name ScanPointLeg builds a ScanPoint object, the class named in update_table.
        return new ScanPoint(stg, this.id, this.destination, this.next, this.prev,
			                        this.emergency, this.course.Value, this.d1.Value, this.d2.Value
                            );
      }
      else
      {
        // An unrecognised type gets its own message rather than errMsg.
        throw new XMLFPException(type + " is not a valid leg type.");
      }
    }

    private FlightPlan getEmergencyPlan(string emergency)
    {
      return null;
    }

    // this makes easier to write UpdateLeg...
    private string[,] update_table;

    /// <summary>
    /// A linear scan in which the first matching row wins, returning null when no row matches;
    /// ("course", "ScanPoint") gives "course", while ("course", "DFLeg") gives null.
    /// </summary>
    private string FindLegField(string helperField, string legClass)
    {
      for (int i = 0; i < update_table.GetLength(0); i++)
        if (update_table[i,0] == helperField && update_table[i,1] == legClass)
          return update_table[i,2];
      return null;
    }

    /// <summary>
    /// Every public field other than id holding a value needs a row for this leg's runtime class, or the update
    /// stops with an exception. Fields copied before that point stay copied on the leg.
    /// </summary>
    public void UpdateLeg(Leg l)
    {
      // GetFields with no flags returns only public fields, so update_table and log are never
      // considered.
      FieldInfo[] helperFields = this.GetType().GetFields();
      // The class name without its namespace, matching the table's second column; for a TFLeg no
      // row matches, so any set field other than id fails.
      String legtype = l.GetType().Name;
      for (int i = 0; i < helperFields.Length; i++)
      {
        // Unset nullable fields box to null and are skipped, while a double? set to 0 is not null
        // and is copied.
        if (helperFields[i].Name != "id" && helperFields[i].GetValue(this) != null)
        {
          String label = FindLegField(helperFields[i].Name, legtype);
          // For example, updating a DFLeg while next is set finds no ("next", "DFLeg") row and
          // throws here.
          if (label == null)
          {
            String msg = String.Format("field {0} of {1} leg {2} cannot be updated.",
                                       helperFields[i].Name, legtype, l.id);
            log.Error(msg);
            throw new XMLFPException(msg);
          }
          log.Info(String.Format("updating field {0} of {1} leg {2}.", label, legtype, l.id));
          // The value is passed boxed, so a set double? arrives at SetField as a boxed double.
          l.SetField(label, helperFields[i].GetValue(this));
        }
      }
    }
  }
}
