/*
 * Defines the basic Leg subclasses. IF, TF and DF legs add nothing to the base leg, while RF legs
 * add a turn center and direction and HF legs add a course, a direction, two distances, an upper
 * bound and an optional condition. Every class overrides DeepCopy in the same way: the base copy
 * supplies the stage, id, destination, links and contingencies, and a new instance of the subclass
 * is built from them. RF and HF legs extend AppendXml by adding their own child elements after the
 * ones the base writes.
 */
using System;

// Disable the warning for unused protected members
#pragma warning disable 169, 649

namespace FlightPlan {
	using System.Globalization;
	using System.Xml;
	using log4net;

	public class IFLeg : Leg {
		public IFLeg(Stage stg, string id, Waypoint destination,
		    string nextid, string previd, ContingencyList emergency)
			: base(stg, id, destination, nextid, previd, emergency) {
		}
		
		/// <summary>
		/// The leg returned by base.DeepCopy(s) is used only as a source of copied base fields; the
		/// result is a new IFLeg built from them.
		/// </summary>
		public override Leg DeepCopy(Stage s) {
			Leg thisLeg = base.DeepCopy(s);
			IFLeg newLeg = new IFLeg(thisLeg.stage, thisLeg.id, thisLeg.destination, thisLeg.nextid, thisLeg.previd, thisLeg.emergency);
			return newLeg;
		}

		/// <summary>
		/// Type tag for this subclass, overriding the one declared on Leg.
		/// </summary>
		protected override string XsiType {
			get { return "fp:IFLeg"; }
		}
	}

	public class TFLeg : Leg {
		public TFLeg(Stage stg, string id, Waypoint destination, string nextid, string previd, ContingencyList emergency)
			: base(stg, id, destination, nextid, previd, emergency) {
		}

		/// <summary>
		/// Follows the IFLeg pattern: the base copy supplies the fields and a fresh TFLeg is
		/// constructed from them.
		/// </summary>
		public override Leg DeepCopy(Stage s) {
			Leg thisLeg = base.DeepCopy(s);
			TFLeg newLeg = new TFLeg(thisLeg.stage, thisLeg.id, thisLeg.destination, thisLeg.nextid, thisLeg.previd, thisLeg.emergency);
			return newLeg;
		}

		protected override string XsiType {
			get { return "fp:TFLeg"; }
		}
	}

	public class DFLeg : Leg {
		public DFLeg(Stage stg, string id, Waypoint destination, string nextid, string previd, ContingencyList emergency)
			: base(stg, id, destination, nextid, previd, emergency) {
		}

		/// <summary>
		/// Follows the IFLeg pattern: the base copy supplies the fields and a fresh DFLeg is
		/// constructed from them.
		/// </summary>
		public override Leg DeepCopy(Stage s) {
			Leg thisLeg = base.DeepCopy(s);
			DFLeg newLeg = new DFLeg(thisLeg.stage, thisLeg.id, thisLeg.destination, thisLeg.nextid, thisLeg.previd, thisLeg.emergency);
			return newLeg;
		}

		protected override string XsiType {
			get { return "fp:DFLeg"; }
		}
	}

	public class RFLeg : Leg {
		public GPSCoords clatitude;
		public GPSCoords Clatitude {
			get { return clatitude; }
			set { clatitude = value; }
		}
		public GPSCoords clongitude;
		public GPSCoords Clongitude {
			get { return clongitude; }
			set { clongitude = value; }
		}
		public Leg.TurnDir direction;
		public Leg.TurnDir Direction {
			get { return direction; }
			set { direction = value; }
		}
		/// <summary>
		/// Set in the constructor to the geodesic distance from the center to the destination.
		/// </summary>
		private double _radius;
		public double radius {
			get { return _radius; }
			set { _radius = value; }
		}
		const double S = 100;

		public RFLeg(Stage stg, string id, Waypoint destination, string nextid, string previd,
			ContingencyList emergency, GPSCoords clat, GPSCoords clon, Leg.TurnDir direction)
			: base(stg, id, destination, nextid, previd, emergency) {
			// The center coordinates must be set before the call below, which reads them through
			// AsDouble.
			this.clatitude = clat; this.clongitude = clon; this.direction = direction;
			double course, az2;

			// Only the distance output is kept as the radius; the course and the second azimuth
			// are discarded.
			Utils.Geodesy.geo_inverse_wgs_84(0, clatitude.AsDouble(), clongitude.AsDouble(), destination.latitude.AsDouble(), destination.longitude.AsDouble(), out course, out az2, out _radius);
		}

		/// <summary>
		/// The center coordinates are deep-copied so the copy does not share them. The constructor
		/// recomputes the radius, and the stored value then overwrites it so the copy keeps any
		/// radius assigned through the property.
		/// </summary>
		public override Leg DeepCopy(Stage s) {
			Leg thisLeg = base.DeepCopy(s);
			GPSCoords c = clatitude.DeepCopy();
			GPSCoords c2 = clongitude.DeepCopy();

			RFLeg newLeg = new RFLeg(thisLeg.stage, thisLeg.id, thisLeg.destination, thisLeg.nextid, thisLeg.previd,
			    thisLeg.emergency, c, c2, direction);
			newLeg._radius = _radius;
			return newLeg;
		}

		protected override string XsiType {
			get { return "fp:RFLeg"; }
		}

		/// <summary>
		/// The center can be replaced through the public properties after construction, so both
		/// parts are checked again before formatting. The output uses the invariant culture, e.g.
		/// "40.5 -3.25".
		/// </summary>
		private string CenterCoordinatesToStr() {
			if (clatitude == null)
				throw new Exception("The latitude can't be null");
			if (clongitude == null)
				throw new Exception("The longitude can't be null");
			return string.Format(CultureInfo.InvariantCulture, "{0} {1}", clatitude.AsDouble(), clongitude.AsDouble());
		}

		/// <summary>
		/// Adds two elements after the base ones: the direction as the enum member name and the
		/// center as "lat lon".
		/// </summary>
		public override XmlElement AppendXml(XmlElement legsElement) {
			XmlElement legElement = base.AppendXml(legsElement);
			XmlHelper.AddElement(legElement, "direction", Direction.ToString());
			XmlHelper.AddElement(legElement, "center", CenterCoordinatesToStr());

			return legElement;
		}
	}

	public class HFLeg : Leg {
		public double course;
		public double Course {
			get { return course; }
			set { course = value; }
		}
		public Leg.TurnDir direction;
		public Leg.TurnDir Direction {
			get { return direction; }
			set { direction = value; }
		}
		public double d1;
		public double D1 {
			get { return d1; }
			set { d1 = value; }
		}
		public double d2;
		public double D2 {
			get { return d2; }
			set { d2 = value; }
		}
		public int upperBound;
		public int UpperBound {
			get { return upperBound; }
			set { upperBound = value; }
		}
		public Condition cond;
		public Condition Cond {
			get { return cond; }
			set { cond = value; }
		}

		/// <summary>
		/// Sum of the two distances, e.g. d1 = 2000 and d2 = 1000 gives 3000.
		/// </summary>
		public double length {
			get { return d1 + d2; }
		}

		/// <summary>
		/// Half of d2, so d2 = 1000 gives 500.
		/// </summary>
		public double radius {
			get { return d2 / 2.0; }
		}

		public HFLeg(Stage stg, string id, Waypoint destination, string nextid, string previd, ContingencyList emergency,
			double cour, Leg.TurnDir dir, double d1, double d2, int upperBound, string condid)
			: base(stg, id, destination, nextid, previd, emergency) {
			this.course = cour;
			this.direction = dir;
			this.d1 = d1;
			this.d2 = d2;
			this.upperBound = upperBound;
			// A Condition object is created only when a condition id is given; otherwise cond
			// stays null and the leg depends on no condition.
			if (condid != null)
				this.cond = new Condition(condid);
		}

		/// <summary>
		/// Passes the condition id rather than the object, so the copy gets its own Condition
		/// instance with the same id.
		/// </summary>
		public override Leg DeepCopy(Stage s) {
			Leg thisLeg = base.DeepCopy(s);

			HFLeg newLeg = new HFLeg(thisLeg.stage, thisLeg.id, thisLeg.destination, thisLeg.nextid, thisLeg.previd,
			    thisLeg.emergency,
				course, direction, d1, d2, upperBound, (cond != null) ? cond.CondId : null);
			return newLeg;
		}

		/// <summary>
		/// Returns true only when a condition is present and its id equals id; a leg without a
		/// condition returns false.
		/// </summary>
		public override bool DependsOnCondition(string id) {
			log.Debug(String.Format("Checking dependence of leg {0} on condition {1}", this.id,id));
			log.Debug(String.Format("cond field of leg {0} is {1} null", this.id, cond==null ? "": "not"));
			bool retval = false;
			if(cond != null)
				retval = (cond.CondId == id);
			
			return retval;
		}

		protected override string XsiType {
			get { return "fp:HFLeg"; }
		}

		/// <summary>
		/// Child order is direction, course, d1, d2, cond when present, then upperBound. The
		/// doubles use the invariant culture so they always use a decimal point.
		/// </summary>
		public override XmlElement AppendXml(XmlElement legsElement) {
			XmlElement legElement = base.AppendXml(legsElement);
			XmlHelper.AddElement(legElement, "direction", Direction.ToString());
			XmlHelper.AddElement(legElement, "course", course.ToString(CultureInfo.InvariantCulture));
			XmlHelper.AddElement(legElement, "d1", d1.ToString(CultureInfo.InvariantCulture));
			XmlHelper.AddElement(legElement, "d2", d2.ToString(CultureInfo.InvariantCulture));
			if (Cond != null)
				XmlHelper.AddElement(legElement, "cond", Cond.CondId);
			XmlHelper.AddElement(legElement, "upperBound", UpperBound.ToString());

			return legElement;
		}
	}
}
#pragma warning restore 169, 649
