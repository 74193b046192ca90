/*
 * Defines a leg type carrying a course and two distances, d1 and d2, with a derived radius of half
 * of d2. It copies itself and serializes by extending the base Leg versions with these three
 * values.
 */
using System.Globalization;
using System.Xml;

namespace FlightPlan
{
    public class ScanPoint : Leg
    {
        public double course;
        public double d1;
        public double d2;
        //properties
        public double Course
        {
            get { return course; }
            set { course = value; }
        }
        public double D1
        {
            get { return d1; }
            set { d1 = value; }
        }
        public double D2
        {
            get { return d2; }
            set { d2 = value; }
        }

        /// <summary>
        /// Half of d2: d2 = 10 gives a radius of 5.
        /// </summary>
        public double radius
        {
            get { return d2 / 2.0; }
        }

        // constructor
        public ScanPoint(Stage stg, string id, Waypoint destination, string nextid,
                string previd, ContingencyList emergency,
                double cour, double d1, double d2)
            : base(stg, id, destination, nextid, previd, emergency)
        {
            this.course = cour;
            this.d1 = d1;
            this.d2 = d2;
        }

        public override Leg DeepCopy(Stage s)
        {
            // The base copy supplies the copied destination, ids and contingency list; that Leg is
            // then discarded and rebuilt as a ScanPoint, whose constructor sets the destination's
            // parent to the new object.
            Leg nl = base.DeepCopy(s);
            ScanPoint cpt = new ScanPoint(nl.stage, nl.id, nl.destination, nl.nextid, nl.previd,
                nl.emergency, this.course, this.d1, this.d2);
            return (cpt);
        }
        protected override string XsiType
        {
            get { return "fp:ScanPointLeg"; }
        }

        public override XmlElement AppendXml(XmlElement legsElement)
        {
            // course, d1 and d2 are written after the common dest, prev and next children.
            XmlElement leg = base.AppendXml(legsElement);

            // The numbers are written with the invariant culture's format, which uses a period
            // as the decimal separator like the locale used when reading.
            XmlHelper.AddElement(leg, "course", course.ToString(CultureInfo.InvariantCulture));
            XmlHelper.AddElement(leg, "d1", d1.ToString(CultureInfo.InvariantCulture));
            XmlHelper.AddElement(leg, "d2", d2.ToString(CultureInfo.InvariantCulture));

            return leg;
        }
    }
}
