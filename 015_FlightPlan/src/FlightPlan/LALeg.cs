using System;
using System.Globalization;
using System.Xml;

using Utils;

/// \file LALeg.cs
/// \class LALeg
/// \brief Represents a Landing Approach Leg of a Flight Plan.
/// <para> 'LA' leg models a Landing Approach (LA) segment of a flight plan.
/// 
/// This segment takes place after the Initial CDA (IF to FAF) and ends at the Threshold of Delay (TH). 
/// The final approach is when the aircraft is established on the ILS path, then it starts to descend following the glideslope.
/// Two timers are involved in this segment: (1) Vectoring Finished: A Boolean indicating whether the vectoring has ended ; 
/// (2) holding_time: used to estimate the time an aircraft needs to be at a specified altitude</para>
///
///http://www.faa.gov/documentLibrary/media/Notice/N8200.40/major_change.pdf
namespace FlightPlan
{
    /// <summary>
    /// A landing approach leg. The divert-to-frustrated and start-of-operation strings are turned
    /// into Condition objects with numeric results.
    /// </summary>
    public class LALeg : Leg
    {   
        //rwyhead - Runway Threshold
        public Waypoint rwyhead;
        //Course value in degrees
        public double course;
        //length of leg (ILS extent) in nautical miles
        public double length;
        //Descent Fix 1 (when on downwind)
        public Waypoint hwp1;
        //Descent Fix 2 (when on downwind)
        public Waypoint hwp2;
        //Descent Fix 3 (when on downwind)
        public Waypoint hwp3;
        //Descent Fix 4 (when on downwind)
        public Waypoint hwp4;
        //Initial Fix (at 10,000 expected)
        public Waypoint iwp;
        //Intermediate Fix (downwind)
        public Waypoint idwp;
        //Intermediate Fix (base leg)
        public Waypoint ibwp;
        //Intermediate Fix (final approach)
        public Waypoint ifwp;
        //Touchdown fix before runway head
        public Waypoint tdwp;
        //Base point
        public Waypoint bpwp;
        //Landing Abort Fix
        public Waypoint lawp;
        //Execution Abort Fix
        public Waypoint eawp;
        //Diverted to Frustrated condition
        public Condition dvrtFrust;
        //Next abortion leg
        public Leg nextAbort;
        //Next leg when aborting
        public string nextAbortId;
        //Next leg when not aborting
        public string nextNonAbortId;
        //Condtion of Frustrated operation
        public Condition startOP;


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
        public Waypoint Hwp1 
        {
            get { return hwp1; }
            set { hwp1 = value; }
        }
        public Waypoint Hwp2 
        {
            get { return hwp2; }
            set { hwp2 = value; }
        }
        public Waypoint Hwp3 
        {
            get { return hwp3; }
            set { hwp3 = value; }
        }
        public Waypoint Hwp4 
        {
            get { return hwp4; }
            set { hwp4 = value; }
        }
        public Waypoint Iwp 
        {
            get { return iwp; }
            set { iwp = value; }
        }
        public Waypoint Idwp 
        {
            get { return idwp; }
            set { idwp = value; }
        }
        public Waypoint Ibwp 
        {
            get { return ibwp; }
            set { ibwp = value; }
        }
        public Waypoint Ifwp 
        {
            get { return ifwp; }
            set { ifwp = value; }
        }
        public Waypoint Tdwp 
        {
            get { return tdwp; }
            set { tdwp = value; }
        }
        public Waypoint Bpwp 
        {
            get { return bpwp; }
            set { bpwp = value; }
        }
        public Waypoint Lawp 
        {
            get { return lawp; }
            set { lawp = value; }
        }
        public Waypoint Eawp 
        {
            get { return eawp; }
            set { eawp = value; }
        }
        public Condition DvrtFrust 
        {
            get { return dvrtFrust; }
            set { dvrtFrust = value; }
        }
        public Leg NextAbort
        {
            get { return nextAbort; }
            set { nextAbort = value; }
        }
        public string NextAbortId
        {
            get { return nextAbortId; }
            set { nextAbortId = value; }
        }
        public string NextNonAbortId
        {
            get { return nextNonAbortId; }
            set { nextNonAbortId = value; }
        }
        public Condition StartOP
        {
            get { return startOP; }
            set { startOP = value; }
        }

        public LALeg (Stage stg, string id, Waypoint destination, string nextid, string previd, ContingencyList emergency, 
            Waypoint rwyhead, double course, double length,
            Waypoint hwp1, Waypoint hwp2, Waypoint hwp3, Waypoint hwp4, 
            Waypoint iwp,  Waypoint idwp, Waypoint ibwp, Waypoint ifwp, Waypoint tdwp,
            Waypoint bpwp, Waypoint lawp, Waypoint eawp,
            string nextAbortId, string dvrtFrust, string startOP)
            : base (stg, id, destination, nextid, previd, emergency)
        {
            this.rwyhead = rwyhead;
            this.course = course;
            this.length = length;
            this.hwp1 = hwp1;
            this.hwp2 = hwp2;
            this.hwp3 = hwp3;
            this.hwp4 = hwp4;
            this.iwp = iwp;
            this.idwp = idwp;
            this.ibwp = ibwp;
            this.ifwp = ifwp;
            this.tdwp = tdwp;

            this.bpwp = bpwp;
            this.lawp = lawp;
            this.eawp = eawp;

            this.nextAbortId = nextAbortId;
            // Set after the base constructor, so this keeps the original next leg even when
            // dvrtFrust is "TRUE" and nextid is replaced below.
            nextNonAbortId = this.nextid;

            // A null dvrtFrust is rejected with an exception. Any value other than "TRUE" or
            // "FALSE" leaves the condition with no result set and keeps the destination and next
            // leg passed in.
            if (dvrtFrust != null)
            {
                // The condition id is the leg id plus "dvtFR", which XML output writes as
                // dvrt-frust.
                this.dvrtFrust = new Condition(id+"dvtFR");
                if (dvrtFrust == "TRUE")    
                { 
                    // "TRUE" sends the leg to the execution-abort fix and on to the abort leg; the
                    // condition result is 1.
                    this.destination = this.eawp; 
                    this.dvrtFrust.SetResult(1);
                    this.nextid = this.nextAbortId;
                }
                else if (dvrtFrust == "FALSE")   
                { 
                    // "FALSE" sends the leg to the base point and keeps the normal next leg; the
                    // condition result is 0.
                    this.destination = this.bpwp; 
                    this.dvrtFrust.SetResult(0);
                    this.nextid = nextNonAbortId;
                }
            }
            else throw new Exception("Unknown divert to frustrated condition.");

            //if nothing is passed in the XML then it starts at HOLD
            if (startOP != null)
            {
                this.startOP = new Condition(id + "startOP");
                // Results 0 to 3 map to HOLD, DOWNWIND, BASE and FINAL; DeepCopy depends on this
                // exact mapping.
                if (startOP == "HOLD") this.startOP.SetResult(0);
                else if (startOP == "DOWNWIND") this.startOP.SetResult(1);
                else if (startOP == "BASE") this.startOP.SetResult(2);
                else if (startOP == "FINAL") this.startOP.SetResult(3);
                else throw new Exception("Invalid start of landing operation condition: "+startOP);
            }
            else
            {
                // A missing start defaults to HOLD, result 0.
                this.startOP = new Condition(id + "startOP");
                this.startOP.SetResult(0);
            }
        }

        public override Leg DeepCopy (Stage s)
        {
            Leg leg = base.DeepCopy (s);
            string vecStart;
            // Turns the numeric results back into the strings the constructor takes, so the copy
            // goes through the same validation.
            if (this.startOP.GetResult() == 0) vecStart = "HOLD";
            else if (this.startOP.GetResult() == 1) vecStart = "DOWNWIND";
            else if (this.startOP.GetResult() == 2) vecStart = "BASE";
            else if (this.startOP.GetResult() == 3) vecStart = "FINAL";
            else throw new Exception("Internal error on the startOP condition.");

            string dvrFrust;
            // Throws when dvrtFrust was constructed with a value other than TRUE or FALSE and so
            // has no 0 or 1 result.
            if (this.dvrtFrust.GetResult() == 0) dvrFrust = "FALSE";
            else if (this.dvrtFrust.GetResult() == 1) dvrFrust = "TRUE";
            else throw new Exception("Internal error on the dvrtFrust condition.");
            
            // The base copy's destination and the original next leg are passed in, but the dvrFrust string makes
            // the constructor override them again. The waypoints are shared with the source, not
            // copied.
            LALeg lg = new LALeg(leg.stage, leg.id, leg.destination, this.nextNonAbortId, leg.previd, leg.emergency, 
                this.rwyhead, this.course, this.length,
                this.hwp1, this.hwp2, this.hwp3, this.hwp4, 
                this.iwp,  this.idwp, this.ibwp, this.ifwp, this.tdwp,
                this.bpwp, this.lawp, this.eawp,
                this.nextAbortId, dvrFrust, vecStart);
            return lg;
        }

        protected override string XsiType
        {
            get { return "fp:LALeg"; }
        }

        public override XmlElement AppendXml (XmlElement legsElement)
        {
            XmlElement lgElement = base.AppendXml (legsElement);

            // Here add the landing approach specific childs
            XmlHelper.AddElement (lgElement, "length", this.Length.ToString(CultureInfo.InvariantCulture));
            XmlHelper.AddElement (lgElement, "course", this.Course.ToString(CultureInfo.InvariantCulture));

            XmlElement wpElement;

            if (this.Rwyhead != null) 
            { 
                wpElement = XmlHelper.AddElement (lgElement, "rwyhead", null); 
                Rwyhead.AppendXml (wpElement); 
            }
            if (this.Hwp1 != null) 
            { 
                wpElement = XmlHelper.AddElement (lgElement, "hwp1", null); 
                Hwp1.AppendXml (wpElement); 
            }
            if (this.Hwp2 != null) 
            { 
                wpElement = XmlHelper.AddElement (lgElement, "hwp2", null); 
                Hwp2.AppendXml (wpElement); 
            }
            if (this.Hwp3 != null) 
            { 
                wpElement = XmlHelper.AddElement (lgElement, "hwp3", null); 
                Hwp3.AppendXml (wpElement); 
            }
            if (this.Hwp4 != null) 
            { 
                wpElement = XmlHelper.AddElement (lgElement, "hwp4", null); 
                Hwp4.AppendXml (wpElement); 
            }
            if (this.Iwp != null) 
            { 
                wpElement = XmlHelper.AddElement (lgElement, "iwp", null); 
                Iwp.AppendXml (wpElement); 
            }
            if (this.Idwp != null) 
            { 
                wpElement = XmlHelper.AddElement (lgElement, "idwp", null); 
                Idwp.AppendXml (wpElement); 
            }
            if (this.Ibwp != null) 
            { 
                wpElement = XmlHelper.AddElement (lgElement, "ibwp", null); 
                Ibwp.AppendXml (wpElement); 
            }
            if (this.Ifwp != null) 
            { 
                wpElement = XmlHelper.AddElement (lgElement, "ifwp", null); 
                Ifwp.AppendXml (wpElement); 
            }
            if (this.Tdwp != null) 
            { 
                wpElement = XmlHelper.AddElement (lgElement, "tdwp", null); 
                Tdwp.AppendXml (wpElement); 
            }
            if (this.Bpwp != null) 
            { 
                wpElement = XmlHelper.AddElement (lgElement, "bpwp", null); 
                Bpwp.AppendXml (wpElement); 
            }
            if (this.Lawp != null) 
            { 
                wpElement = XmlHelper.AddElement (lgElement, "lawp", null); 
                Lawp.AppendXml (wpElement); 
            }
            if (this.Eawp != null) 
            { 
                wpElement = XmlHelper.AddElement (lgElement, "eawp", null); 
                Eawp.AppendXml (wpElement); 
            }

            // nextFrst is always written, even when NextAbortId is null.
            XmlHelper.AddElement(lgElement, "nextFrst", this.NextAbortId);
            // Condition ids are written, not their results, so the chosen branch is not in the
            // XML.
            if (this.DvrtFrust != null) XmlHelper.AddElement (lgElement, "dvrt-frust", this.DvrtFrust.CondId);
            if (this.StartOP != null) XmlHelper.AddElement (lgElement, "start-op", startOP.CondId);
            return lgElement;
        }
    }
}
