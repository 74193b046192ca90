/*
 * Represents one leg of a flight plan stage: an id, a destination waypoint that is told this leg
 * owns it, a contingency list, and links to parent, next and previous legs. Navigation partly goes
 * through the owning Stage, so Next and Prev can differ from the stored fields. The nextid and
 * previd strings hold ids for XML. SetField assigns public fields by name through reflection,
 * DeepCopy rebuilds the leg inside another stage, and AppendXml writes the common dest, prev and
 * next children. Subclasses extend DeepCopy and AppendXml and must supply XsiType for
 * serialization to work.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using Utils;
using System.Xml.XPath;
using System.Reflection;

namespace FlightPlan
{
    /// <summary>
    /// Basic parts of a leg.
    /// </summary>
    public class Leg
    {
        /// <summary>
        /// Returns the log instance for the calling class
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(
                System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public string id;               // string describing the leg
        public Waypoint destination;    // destination of the leg
        /// <summary>
        /// Only Depth reads this link; a leg with no parent has depth 0.
        /// </summary>
        public Leg parent;
        public Leg next;
        /// <summary>
        /// Written by the Prev setter, but the Prev getter asks the stage and does not read this
        /// field.
        /// </summary>
        public Leg prev;
        public ContingencyList emergency;
        /// <summary>
        /// Owning stage; Next, Prev, FlightPlan and CompareIds dereference it, so it must be set
        /// before any of them is used.
        /// </summary>
        public Stage stage;

        public string ID { 
            get { return id; } 
            set { id = value; } 
        }

        public Waypoint Destination { 
            get { return destination; }
            set { destination = value; }
        }

        public Leg Parent { 
            get { return parent; }
            set { parent = value; }
        }

        /// <summary>
        /// The successor depends on the stage: when GetIndexOfFinal returns a non-negative index
        /// for this leg, GetNextToFinal supplies it, otherwise the stored next field does; the
        /// setter only writes the field.
        /// </summary>
        public Leg Next {
            get {
                // Para utilizar la cola de finalización de la etapa. Rejigas la cola
                // en el último tramo de la etapa...
                if (stage.GetIndexOfFinal(this) >= 0)
                    return stage.GetNextToFinal(this);
                else
                    return next;
            }
            set {
                next = value;
            }
        }

        public Leg Prev {
            get { 
                return stage.GetPrev(this); 
            }
            set {
                prev = value;
            }
        }

        public FlightPlan FlightPlan {
            get { return stage.flightPlan; }
        }
 
        /// <summary>
        /// Counts parent links up to the root recursively: a leg with no parent is 0, its child 1,
        /// a grandchild 2.
        /// </summary>
        public int Depth {
            get { 
                if (parent != null)
                    return parent.Depth+1;
                else
                    return 0;
            }
        }

        // XML id's for serialization (cause the real ones are object references)
        public string nextid;           // next leg
        public string previd;           // prev leg
        public string Nextid {
            get { return nextid; }
            set { nextid = value; }
        }
        public string Previd {
            get { return previd; }
            set { previd = value; }
        }

        // constructor
        public Leg(Stage s, string id, Waypoint destination, string nextid,
            string previd, ContingencyList emergency)
        {
            // Only the string ids are taken here; parent, next and prev start null and must be
            // linked afterwards.
            this.stage = s;
            this.id = id;
            this.destination = destination;
            this.nextid = nextid;
            this.previd = previd;
            this.emergency = emergency;
            // A null destination is allowed and simply not linked back to this leg.
            if (destination != null)
                destination.SetParent(this);

            parent = null;
            next = null;
            prev = null;
        }

        // Implements the algorithm to determine when two legs are the same
        public bool CompareIds(Leg l) {
            // Two legs match only when leg id, stage id and flight plan id all match, so equal leg
            // ids in different stages or plans are distinct.
            bool a = l.id == id;
            bool b = l.stage.id == stage.id;
            bool c = l.stage.flightPlan.id == stage.flightPlan.id;
            return ( a && b != false && c );
        }

        // set this leg attributes
        public virtual void SetField(string name, object value)
        {
            // GetType yields the runtime subclass, so public fields declared there can be set too;
            // GetField without binding flags sees public fields only, and an unknown name is
            // logged rather than thrown.
            Type t = this.GetType();
            FieldInfo f = t.GetField(name);
            if (f == null)
                log.ErrorFormat("Field {0} of leg {1} not public or not found.", name, id);
            else {
                string fTypeName = f.FieldType.FullName;
                log.InfoFormat("Setting field {0} ({1}) of leg {2}.", name, fTypeName, id);
                // Waypoint-typed fields are matched by exact type name; the value must then be a
                // non-null Waypoint, since SetParent is called on it before it is stored, linking
                // it back to this leg.
                if (fTypeName.Equals("FlightPlan.Waypoint"))
                    (value as Waypoint).SetParent(this);
                f.SetValue(this, value);
            }
        }

        #region turns handling
        public enum TurnDir { Left, Right }
        /// <summary>
        /// Any value other than the two named members throws.
        /// </summary>
        public static char TurnDirToChar(TurnDir td)
        {
            if (td == TurnDir.Left) return 'L';
            else if (td == TurnDir.Right) return 'R';
            else throw new Exception("Invalid turn direction.");
        }
        public static TurnDir CharToTurnDir(char cd)
        {
            // Upper and lower case letters are both accepted; anything else throws.
            switch (cd)
            {
                case 'L':
                case 'l': return TurnDir.Left;
                case 'R':
                case 'r': return TurnDir.Right;
                default: throw new Exception("Invalid turn direction.");
            }
        }
        public static TurnDir TurnDirInverse(TurnDir td)
        {
            // Anything that is not Right maps to Right.
            if (td == TurnDir.Right) return TurnDir.Left;
            else return TurnDir.Right;
        }
        #endregion

        /// <summary>
        /// Base legs depend on no condition and await no result; subclasses may override these two
        /// checks.
        /// </summary>
        public virtual bool DependsOnCondition(string id)
        {
            return (false);
        }

        public virtual bool AwaitsConditionResult()
        {
            return (false);
        }

        /// <summary>
        /// Tolerance of 1e-10 for the zero tests in IsLastWaypoint.
        /// </summary>
        private static readonly double epsilon = Math.Pow(10.0, -10);

        // Returns true if the waypoint wp is the last one for leg l
        public bool IsLastWaypoint(Waypoint wp)
        {
            // Only waypoints belonging to this leg can qualify.
            if (wp.leg != this) return false;

            double ndist, course;
            // The waypoint qualifies when the course reported toward the destination and the
            // altitude difference are both within epsilon of zero.
            wp.Distance(wp.leg.destination, out ndist, out course);
            double height;
            // A destination without altitude counts as height 0; one with altitude requires
            // wp.altitude to have a value, since Value on an empty nullable throws
            // InvalidOperationException.
            if (wp.leg.destination.altitude.HasValue)
                height = wp.leg.destination.altitude.Value - wp.altitude.Value;
            else height = 0;
            return Math.Abs(course) < epsilon && Math.Abs(height) < epsilon;
        }

        public override string ToString()
        {
            string ret = "";
            ret += "leg id: " + id + "\n";
            ret += "type: " + GetType().FullName + "\n";
            // Reads the next field directly, not the stage-aware Next property.
            if (next != null)
                ret += "next: " + next.id + "\n";

            return (ret);
        }
        /// <summary>
        /// Return a deep copy of the leg inside the given new stage
        /// </summary>
        /// <param name="s">new stage</param>
        /// <returns>the new leg</returns>
        public virtual Leg DeepCopy(Stage s)
        {
            // The destination is copied against the new plan's Fixes, and the strings and
            // contingency list are copied; nulls stay null, and the copy has no parent, next or
            // prev links, only the id strings.
            Waypoint dest = null;
            string nextid2 = null;
            string previd2 = null;
            ContingencyList emerge = null;
            if (destination != null)
                dest = destination.DeepCopy(s.flightPlan.Fixes);
            if (nextid != null) nextid2 = string.Copy(nextid);
            if (previd != null) previd2 = string.Copy(previd);
            if (emergency != null) emerge = emergency.DeepCopy();
            Leg nl = new Leg(s, string.Copy(id), dest, nextid2, previd2, emerge);
            nl.stage = s;
            return (nl);
        }
        #region XML Serialization
        /// <summary>
        /// The base leg has no XSI type and throws, so AppendXml works only on subclasses that
        /// override this.
        /// </summary>
        protected virtual string XsiType
        {
            get { throw new Exception("This property must be implemented in the extended class."); }
        }

        /// <summary>
        /// Append this leg in XML format to the specified node
        /// </summary>
        /// <param name="legsElement">node where it must be inserted.</param>
        /// <returns>The resulting leg node.</returns>
        public virtual XmlElement AppendXml(XmlElement legsElement)
        {
            if (legsElement == null)
                throw new ArgumentNullException("legsElement");

            // need this double step because the xml namespace for the leg must be the document ...
            XmlElement leg = legsElement.OwnerDocument.CreateElement("leg");

            leg.SetAttribute("id", this.ID);
            // The type attribute goes in the XMLFPParser.xs_instance_ns namespace, with the value
            // taken from the subclass's XsiType.
            leg.SetAttribute("type", XMLFPParser.xs_instance_ns, XsiType);

            if (this.Destination != null)
            {
                XmlElement dest = XmlHelper.AddElement(leg, "dest", null);
                destination.AppendXml(dest);
            }

            // Null or empty ids produce no prev or next child.
            if (previd != null && previd != "")
            {
                XmlHelper.AddElement(leg, "prev", previd);
            }
            if (nextid != null && nextid != "")
            {
                XmlHelper.AddElement(leg, "next", nextid);
            }

            // The element is attached before returning, so subclass overrides append their own
            // children after these common ones.
            legsElement.AppendChild(leg);

            return leg;
        }
        #endregion
    }
}
