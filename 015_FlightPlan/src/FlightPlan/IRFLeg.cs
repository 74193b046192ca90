/// \file IRFLeg.cs
/// \class IRFLeg
/// \brief Leg intended for Initial CDA legs of arrivals
using System.Globalization;
using System.Xml;

namespace FlightPlan
{
    /// <summary>
    /// Adds a course and four doubles named dimN, dimS, dimE and dimW. They are stored, copied and
    /// serialised exactly as given.
    /// </summary>
    public class IRFLeg : Leg
    {
        // IntRelative Fly
        public double course;
        /// <summary>
        /// The public fields and their properties read and write the same storage.
        /// </summary>
        public double dimN;
        public double dimS;
        public double dimE;
        public double dimW;
        
        public double Course
        {
            get { return course; }
            set { course = value; }
        }
        public double DimN
        {
            get { return dimN; }
            set { dimN = value; }
        }
        public double DimS
        {
            get { return dimS; }
            set { dimS = value; }
        }
        public double DimE
        {
            get { return dimE; }
            set { dimE = value; }
        }
        public double DimW
        {
            get { return dimW; }
            set { dimW = value; }
        }
        
        /// <summary> <see cref="FlightPlan.IRFLeg"/> </summary>
        public IRFLeg (Stage stg, string id, Waypoint destination, string nextid, string previd, ContingencyList emergency, 
            double course, double dimN, double dimS, double dimE, double dimW)
            : base (stg, id, destination, nextid, previd, emergency)
        {
            // No validation is done, so any double, including NaN, is accepted.
            this.course = course;
            this.dimN = dimN;
            this.dimS = dimS;
            this.dimE = dimE;
            this.dimW = dimW;
        }

        /// <summary> <see cref="FlightPlan.Leg.DeepCopy"/> </summary>
        public override Leg DeepCopy (Stage s)
        {
            // The base copy supplies the shared Leg state for stage s. An IRFLeg is then rebuilt
            // from those fields plus this leg's five doubles.
            Leg leg = base.DeepCopy (s);
            return new IRFLeg (leg.stage, leg.id, leg.destination, leg.nextid, leg.previd, leg.emergency,
                course, dimN, dimS, dimE, dimW);
        }

        /// <summary> <see cref="FlightPlan.Leg.XsiType"/> </summary>
        protected override string XsiType
        {
            get { return "fp:IRFLeg"; }
        }

        /// <summary> <see cref="FlightPlan.Leg.AppendXml"/> </summary>
        public override XmlElement AppendXml (XmlElement legsElement)
        {
            // The base call creates and returns the leg element, so the children added here follow
            // the base class's children.
            XmlElement lgElement = base.AppendXml (legsElement);

            // Here add the IRF specific childs
            XmlHelper.AddElement (lgElement, "course", this.Course.ToString(CultureInfo.InvariantCulture));
            // The invariant culture keeps the decimal separator a dot.
            XmlHelper.AddElement (lgElement, "dimN", this.DimN.ToString(CultureInfo.InvariantCulture));
            XmlHelper.AddElement (lgElement, "dimS", this.DimS.ToString(CultureInfo.InvariantCulture));
            XmlHelper.AddElement (lgElement, "dimE", this.DimE.ToString(CultureInfo.InvariantCulture));
            XmlHelper.AddElement (lgElement, "dimW", this.DimW.ToString(CultureInfo.InvariantCulture));
            // The element is returned so that callers can add further children.
            return lgElement;
        }
    }
}
