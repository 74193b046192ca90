/*
 * Waypoint is a point on a leg, taking its position either from a named Fix or from its own
 * coordinates. The latitude and longitude properties read the fix whenever one is set. Move and
 * Rotate turn a named point into an unnamed one before changing its position, so a fix itself is
 * never edited. The waypoint reaches its Stage through its owning leg, and AppendXml writes the
 * fix id or the coordinates, plus speed, altitude and fly-over when they are set.
 */
namespace FlightPlan {
	using System;
	using System.Globalization;
	using System.Xml;
	using Utils;

	public class Waypoint {



		/// <summary>
		/// The waypoint is named exactly when it references a Fix. In that case the fix's
		/// coordinates take priority over any stored coordinates.
		/// </summary>
		public bool isNamed {
			get { return (fix != null); }
		}

		private GPSCoords _latitude = null;
		public GPSCoords latitude {
			get { return isNamed ? fix.Lat : _latitude; }
		}

		private GPSCoords _longitude = null;
		public GPSCoords longitude {
			get { return isNamed ? fix.Lon : _longitude; }
		}

		// Optional information

		public double? speed = null; // m/s
		public double? altitude = null; // m

		public bool flyOver {
			get { return _flyOver; }
			set { _flyOver = value; }
		}

		bool _flyOver =  false;

		/// <summary>
		/// flyBy is the negation of flyOver and shares the same field, so setting one also sets the
		/// other.
		/// </summary>
		public bool flyBy {
			get { return !_flyOver; }
			set { _flyOver = !value; }
		}

		public bool hasTargetSpeed {
			get { return speed.HasValue; }
		}

		public bool hasTargetAlt {
			get { return altitude.HasValue; }
		}

		public Fix fix = null;

		// stage support
		public Stage stage {
			// Reads the stage through the owning leg, so a leg must be set first.
			get { return _leg.stage; }
		}
		public int vas_id = 0;
		
		Leg _leg;
		public Leg leg {
			get { return _leg; }
			set { _leg = value; }
		}

		public Waypoint(double? speed, double? alt, Fix fix, bool fover, Leg parent) {
			this.speed = speed; altitude = alt; this.fix = fix; _flyOver = fover;
			_latitude = null;
			_longitude = null;
			_leg = parent;
		}

		public Waypoint(double? speed, double? alt, GPSCoords lat, GPSCoords lon, bool fover, Leg parent) {
			this.speed = speed; altitude = alt; _latitude = lat; _longitude = lon; _flyOver = fover;
			fix = null;
			_leg = parent;
		}

		/// <summary>
		/// Copies the resolved coordinates and also the fix reference. A copy of a named waypoint
		/// therefore holds the fix and its coordinates.
		/// </summary>
		public Waypoint(Waypoint wp) {
			speed = wp.speed; altitude = wp.altitude; fix = wp.fix; _latitude = wp.latitude; _longitude = wp.longitude;
			_flyOver = wp.flyOver;
			_leg = wp.leg;
		}

		public void SetParent(Leg parent) {
			_leg = parent;
		}

		public double Distance(Waypoint wp) {
			double course, dist;
			Distance(wp, out course, out dist);
			return dist;
		}

		/// <summary>
		/// Uses the resolved coordinates of both points and discards the second azimuth. course is
		/// measured from this waypoint toward wp.
		/// </summary>
		public void Distance(Waypoint wp, out double course, out double dist) {
			double lat1 = latitude.AsDouble(), lon1 = longitude.AsDouble();
			double lat2 = wp.latitude.AsDouble(), lon2 = wp.longitude.AsDouble();
			double az2;
			Geodesy.geo_inverse_wgs_84(0, lat1, lon1, lat2, lon2, out course, out az2, out dist);
		}

		// Move in the direction of course a distance of dist
		public void Move(double course, double dist) {
			if (fix != null) {
				_latitude = fix.Lat; _longitude = fix.Lon;
				fix = null;
			}
			double az;
			double h = 0.0;
			double lat=_latitude.AsDouble();
			double lon=_longitude.AsDouble();
			Geodesy.geo_direct_wgs_84(h, lat, lon, course, dist, out lat, out lon, out az);
			// The bool argument differs between the two GPSCoords, true for latitude and false for
			// longitude.
			_latitude = new GPSCoords(lat, true);
			_longitude = new GPSCoords(lon, false);
		}

		//rotate with respect of a center waypoint
		public void Rotate(Waypoint center, double angle) {
			double dist, course;
			// Course and distance are taken from the center to this point. For example, 1000 m at
			// course 30 with angle 90 ends 1000 m from the center at course 120.
			center.Distance(this, out course, out dist);
			course += angle;		// be aware of elements en different quadrants
			// Coordinates are reset to the center before moving; a named point drops its fix first,
			// as Move would, so the move starts from the center.
			fix = null;
			_latitude = center.latitude; _longitude = center.longitude;		// update center
			Move(course, dist);		//move from center, dist and angle
		}

		/// <summary>
		/// Uses the current culture, unlike CoordinatesToStr, so decimals may print with a comma.
		/// </summary>
		public override string ToString() {
			return String.Format("({0}, {1})", latitude.AsDouble(), longitude.AsDouble());
		}

		/// <summary>
		/// The copy's fix is looked up by id in the given collection, so it references that
		/// collection's Fix instead of the original one. The coordinates are deep-copied from the
		/// resolved values.
		/// </summary>
		public Waypoint DeepCopy(FixesCollection fixes) {
			Waypoint newWp = MemberwiseClone() as Waypoint;
			if (fix != null)
				newWp.fix = fixes[fix.Id];
			newWp._latitude = latitude.DeepCopy();
			newWp._longitude = longitude.DeepCopy();
			return newWp;
		}

		public string CoordinatesToStr() {
			if (latitude == null)
				throw new Exception("The latitude can't be null");
			if (longitude == null)
				throw new Exception("The longitude can't be null");
			return String.Format(CultureInfo.InvariantCulture, "{0} {1}", latitude.AsDouble(), longitude.AsDouble());
		}

		/// <summary>
		/// Writes the fix id for a named point and "lat lon" otherwise. Altitude and speed are
		/// written only when they have values, and fly-over only when it is true.
		/// </summary>
		public void AppendXml(XmlElement parentElement) {
			if (parentElement == null)
				throw new ArgumentNullException("parentElement");

			if (isNamed)
				XmlHelper.AddElement(parentElement, "fix", fix.Id);
			else
				XmlHelper.AddElement(parentElement, "coordinates", CoordinatesToStr());

			if (altitude.HasValue && altitude.HasValue)
				XmlHelper.AddElement(parentElement, "altitude", altitude.Value.ToString(CultureInfo.InvariantCulture));
			if (speed.HasValue && speed.HasValue)
				XmlHelper.AddElement(parentElement, "speed", speed.Value.ToString(CultureInfo.InvariantCulture));
			if (flyOver)
				XmlHelper.AddElement(parentElement, "fly-over", "true");
		}
	}
}
