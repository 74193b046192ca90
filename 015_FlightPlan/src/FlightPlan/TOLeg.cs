/*
 * Models a take-off leg: runway threshold, course, length, a der waypoint, eight edwp waypoints,
 * rda_w and rda_l, and five next-leg ids. The constructor maps an end-operation code to a
 * Condition result and picks the matching edwp waypoint as the leg's destination. DeepCopy turns
 * that result back into its code and rebuilds the leg through the constructor, sharing the
 * waypoints with the source. SetField can switch the next leg to one of the listed ids,
 * DependsOnCondition ties the leg to its end condition, and AppendXml writes the non-null
 * waypoints and the values as child elements.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Collections;

using Utils;

/// \file TOLeg.cs
/// \class TOLeg
/// \brief Represents a Take-off Leg of a Flight Plan.
///
/// <para> TO leg: to model a Take-off (TO) segment.
/// This segment starts with departure taxi and ends at the take-off cross point (TH). 
/// 'Tatus' is a measure of the runway surface conditions. 
/// Since 2003-2004, the Take-Off (TO) segment is modeled from the terminal to the end of runway (EDWY) 
/// as a function of 'tatus'; there are 3 'tatus' conditions: (1) dry ; (2) wet ; (3) slippery
/// Time and distance are both estimated as a function of runway surface conditions </para>
namespace FlightPlan
{
    public class TOLeg : Leg
    {
        //rwyhead - Runway Threshold
        public Waypoint rwyhead;
        //Course value in degrees
        public double course;
        //length of leg in nautical miles
        public double length;
        /// <summary>
        /// Within this class, der is only stored, copied and serialised.
        /// </summary>
        public Waypoint der;

        /// <summary>
        /// Five of these waypoints (a, bl, br, cl and cr) can become the destination through the
        /// end code. The three _min ones are only stored, copied and serialised.
        /// </summary>
        public Waypoint edwp_a;
        public Waypoint edwp_a_min;
        public Waypoint edwp_bl;
        public Waypoint edwp_bl_min;
        public Waypoint edwp_br;
        public Waypoint edwp_br_min;
        public Waypoint edwp_cl;
        public Waypoint edwp_cr;

        /// <summary>
        /// Stored and written to XML exactly as given.
        /// </summary>
        public double rda_w;
        public double rda_l;

        /// <summary>
        /// The constructor creates this collection empty. SetField looks up the chosen next leg in
        /// it by id string.
        /// </summary>
        public LegsCollection nextList;
        /// <summary>
        /// Holds the ids of the candidate next legs. After construction it always holds exactly
        /// five entries.
        /// </summary>
        public ArrayList nextRefs = null;

        //Emding of Departure Leg Condition
        public Condition endOP;


        public Waypoint Rwyhead
        {
            get { return rwyhead; }
            set { rwyhead = value; }
        }
        public double Course
        {
            get { return course; }
            set { course = value; }
        }
        public double Length
        {
            get { return length; }
            set { length = value; }
        }
        public Waypoint Der
        {
            get { return der; }
            set { der = value; }
        }
        public Waypoint Edwp_a
        {
            get { return edwp_a; }
            set { edwp_a = value; }
        }
        public Waypoint Edwp_a_min
        {
            get { return edwp_a_min; }
            set { edwp_a_min = value; }
        }
        public Waypoint Edwp_bl
        {
            get { return edwp_bl; }
            set { edwp_bl = value; }
        }
        public Waypoint Edwp_bl_min
        {
            get { return edwp_bl_min; }
            set { edwp_bl_min = value; }
        }
        public Waypoint Edwp_br
        {
            get { return edwp_br; }
            set { edwp_br = value; }
        }
        public Waypoint Edwp_br_min
        {
            get { return edwp_br_min; }
            set { edwp_br_min = value; }
        }
        public Waypoint Edwp_cl
        {
            get { return edwp_cl; }
            set { edwp_cl = value; }
        }
        public Waypoint Edwp_cr
        {
            get { return edwp_cr; }
            set { edwp_cr = value; }
        }
        public double Rda_w
        {
            get { return rda_w; }
            set { rda_w = value; }
        }
        public double Rda_l
        {
            get { return rda_l; }
            set { rda_l = value; }
        }
        public LegsCollection NextList
        {
            get { return nextList; }
            set { nextList = value; }
        }
        public ArrayList NextRefs
        {
            get { return nextRefs; }
            set { nextRefs = value; }
        }
        public Condition EndOP
        {
            get { return endOP; }
            set { endOP = value; }
        }

        /// <summary>
        /// The destination passed to base is always replaced below by the waypoint chosen through
        /// endOP.
        /// </summary>
        public TOLeg (Stage stg, string id, Waypoint destination, string nextid, string previd, ContingencyList emergency, 
            Waypoint rwyhead, double course, 
            double length, Waypoint der,
            Waypoint edwp_a, Waypoint edwp_a_min, 
            Waypoint edwp_bl, Waypoint edwp_bl_min, 
            Waypoint edwp_br, Waypoint edwp_br_min, 
            Waypoint edwp_cl, Waypoint edwp_cr,
            double rda_w, double rda_l,
            ArrayList nextRefs, string endOP)
            : base (stg, id, destination, nextid, previd, emergency)
        {
            this.rwyhead = rwyhead;

            this.course = course;
            this.length = length;

            this.der = der;

            this.edwp_a = edwp_a;
            this.edwp_a_min = edwp_a_min;
            this.edwp_bl = edwp_bl;
            this.edwp_bl_min = edwp_bl_min;
            this.edwp_br = edwp_br;
            this.edwp_br_min = edwp_br_min;
            this.edwp_cl = edwp_cl;
            this.edwp_cr = edwp_cr;

            this.rda_w = rda_w;
            this.rda_l = rda_l;

            // A null code is rejected before any Condition is created.
            if (endOP == null) throw new Exception("It is mandatory to specify a Take-off condition.");

            // The condition id is the leg id followed by "endOP", so leg "TO1" gets "TO1endOP".
            this.endOP = new Condition(id + "endOP");

            // The code sets both the destination and the result: CL→0, BL→1, A→2, BR→3, CR→4. For
            // example, "EDWP-BL" selects edwp_bl with result 1. Matching is exact and
            // case-sensitive.
            if (endOP == "EDWP-A")         { this.destination = this.edwp_a;  this.endOP.SetResult(2); }
            else if (endOP == "EDWP-CL")    { this.destination = this.edwp_cl; this.endOP.SetResult(0); }
            else if (endOP == "EDWP-BL")    { this.destination = this.edwp_bl; this.endOP.SetResult(1); }
            else if (endOP == "EDWP-BR")    { this.destination = this.edwp_br; this.endOP.SetResult(3); }
            else if (endOP == "EDWP-CR")    { this.destination = this.edwp_cr; this.endOP.SetResult(4); }
            else throw new Exception("Incorrect end of departure code " + endOP + ", must be EDWP-CL/BL/A/BR/CR");

            this.nextList = new LegsCollection();
            // Exactly five references are required. A null list, or one with four or six entries,
            // throws here.
            if (nextRefs == null || nextRefs.Count != 5) throw new Exception("Take-off next list should contain five end off departure next legs.");

            // The entries are copied into a new list, so later changes to the caller's list do not
            // affect this leg. The foreach casts each entry to string, so an entry of another type
            // throws InvalidCastException.
            this.nextRefs = new ArrayList();
            foreach (string a in nextRefs) 
                this.nextRefs.Add (a); 
        }

        public override Leg DeepCopy (Stage s)
        {
            Leg leg = base.DeepCopy (s);
            // A null NextRefs, which is possible through its setter, stays null here and makes the
            // constructor throw.
            ArrayList al = null;
            if (nextRefs != null)
            {
                al = new ArrayList();
                foreach (string r in nextRefs) al.Add(String.Copy(r));
            }

            // This is the inverse of the constructor's code mapping, and the two must stay in
            // step. For example, result 3 gives "EDWP-BR", and the constructor then selects
            // edwp_br and result 3 again.
            string end;
            if (this.endOP.GetResult() == 0) end = "EDWP-CL";
            else if (this.endOP.GetResult() == 1) end = "EDWP-BL";
            else if (this.endOP.GetResult() == 2) end = "EDWP-A";
            else if (this.endOP.GetResult() == 3) end = "EDWP-BR";
            else if (this.endOP.GetResult() == 4) end = "EDWP-CR";
            else throw new Exception("Internal error on the endOP condition.");
            
            // The waypoints are passed by reference and are shared with the source. The copy's
            // nextList starts empty because the constructor creates a new one.
            TOLeg lg = new TOLeg (leg.stage, leg.id, leg.destination, leg.nextid, leg.previd, leg.emergency, 
                this.rwyhead, this.course, this.length, this.der,
                this.edwp_a,  this.edwp_a_min,
                this.edwp_bl, this.edwp_bl_min,
                this.edwp_br, this.edwp_br_min , 
                this.edwp_cl, this.edwp_cr,
                this.rda_w, this.rda_l, al, end);
            return lg;
        }

        ///<see cref="FlightPlan.Leg.SetField"/>
        public override void SetField(string field, object value)
        {
            string s;
            switch (field)
            {
                // The next leg changes only when the value is one of the five listed ids. Any
                // other value is ignored without logging.
                case "next":
                    s = value as string;
                    // ArrayList.IndexOf compares with Equals, so the match is by string value. A
                    // value that is not a string becomes null through "as".
                    int i = this.nextRefs.IndexOf (s);
                    if (i >= 0) { log.InfoFormat ("takeoff leg: next set to {0}", s); next = this.nextList[s]; }
                    break;
                // Every other field name goes to Leg.SetField.
                default:
                    base.SetField(field, value);
                    break;
            }
        }
        ///<see cref="FlightPlan.Leg.DependsOnCondition"/>
        public override bool DependsOnCondition(string id)
        {
            log.Debug(String.Format("Checking dependence of leg {0} on condition {1}", this.id, id));
            log.Debug(String.Format("nextCond field of leg {0} is {1} null", this.id, (endOP == null ? "" : "not")));

            // Returns true only when endOP is set and its CondId equals the given id exactly. For
            // example, "TO1endOP" matches leg "TO1".
            bool d = false;
            if (endOP != null) d = endOP.CondId == id;
            return d;
        }

        protected override string XsiType
        {
            get { return "fp:TOLeg"; }
        }
        //<see cref="FlightPlan.Leg.AppendXml"/>
        public override XmlElement AppendXml (XmlElement legsElement)
        {
            // The base call creates the leg element. The take-off children follow the base class's
            // children.
            XmlElement lgElement = base.AppendXml (legsElement);

            // Here add the take-off specific childs
            XmlHelper.AddElement (lgElement, "length", this.Length.ToString(CultureInfo.InvariantCulture));
            XmlHelper.AddElement (lgElement, "course", this.Course.ToString(CultureInfo.InvariantCulture));

            XmlElement wpElement;

            // Each waypoint is written only when it is non-null, inside its own named wrapper
            // element, in a fixed order.
            if (this.Rwyhead != null)
            {
                wpElement = XmlHelper.AddElement(lgElement, "rwyhead", null);
                Rwyhead.AppendXml(wpElement);
            }
            if (this.Der != null)
            {
                wpElement = XmlHelper.AddElement(lgElement, "der", null);
                Der.AppendXml(wpElement);
            }
            if (this.Edwp_a != null)
            {
                wpElement = XmlHelper.AddElement(lgElement, "edwp-a", null);
                Edwp_a.AppendXml(wpElement);
            }
            if (this.Edwp_a_min != null)
            {
                wpElement = XmlHelper.AddElement(lgElement, "edwp-a-min", null);
                Edwp_a_min.AppendXml(wpElement);
            }
            if (this.Edwp_bl != null)
            {
                wpElement = XmlHelper.AddElement(lgElement, "edwp-bl", null);
                Edwp_bl.AppendXml(wpElement);
            }
            if (this.Edwp_bl_min != null)
            {
                wpElement = XmlHelper.AddElement(lgElement, "edwp-bl-min", null);
                Edwp_bl_min.AppendXml(wpElement);
            }
            if (this.Edwp_br != null)
            {
                wpElement = XmlHelper.AddElement(lgElement, "edwp-br", null);
                Edwp_br.AppendXml(wpElement);
            }
            if (this.Edwp_br_min != null)
            {
                wpElement = XmlHelper.AddElement(lgElement, "edwp-br-min", null);
                Edwp_br_min.AppendXml(wpElement);
            }
            if (this.Edwp_cl != null)
            {
                wpElement = XmlHelper.AddElement(lgElement, "edwp-cl", null);
                Edwp_cl.AppendXml(wpElement);
            }
            if (this.Edwp_cr != null)
            {
                wpElement = XmlHelper.AddElement(lgElement, "edwp-cr", null);
                Edwp_cr.AppendXml(wpElement);
            }
            // rda-w and rda-l are always written, using the invariant culture.
            XmlHelper.AddElement(lgElement, "rda-w", this.Rda_w.ToString(CultureInfo.InvariantCulture));
            XmlHelper.AddElement(lgElement, "rda-l", this.Rda_l.ToString(CultureInfo.InvariantCulture));

            // The end-op child holds the condition's CondId, not the EDWP code.
            if (this.EndOP != null) XmlHelper.AddElement(lgElement, "end-op", EndOP.CondId);

            return lgElement;
        }
    }
}
