/*
 * Describes a scan leg: a Leg with two dimensions, an angle, a separation, a turn direction, two
 * distances and an optional pair of coordinates for the start point. The constructor fills in
 * defaults for any nullable argument left null. DeepCopy copies the base Leg first, then builds a
 * new BasicScan from it. AppendXml adds the scan values as child elements of the element that the
 * base leg writes.
 */
using System;
using System.Globalization;
using System.Xml;

using Utils;

namespace FlightPlan
{
	public class BasicScan : Leg
	{
		private const double ANGLE_EPSILON = .005;
		
		public double dim1;
		public double dim2;
		public double angle;
		public GPSCoords[] startAt;
		public double separation;
		public Leg.TurnDir turndirection;
		public double d1;
		public double d2;
		
		public double Dim1 { get { return dim1; } set { dim1 = value; } }
		public double Dim2 { get { return dim2; } set { dim2 = value; } }
		public double Angle { get { return angle; } set { angle = value; } }
		public GPSCoords[] StartAt { get { return startAt; } set { startAt = value; } }
		public double Separation { get { return separation; } set { separation = value; } }
		public Leg.TurnDir Turndirection {get { return turndirection; } set { turndirection = value; }}
		public double D1 { get { return d1; } set { d1 = value; } }
		public double D2 { get { return d2; } set { d2 = value; } }
		
		public BasicScan(Stage stg, 
				  string id, Waypoint destination, string nextid, string previd, ContingencyList emergency, 
				  double dim1, double dim2, double angle, double sep, 
				  Nullable<Leg.TurnDir> td, Nullable<double> d1, Nullable<double> d2, GPSCoords[] startAt) 
			: base(stg,id,destination,nextid,previd,emergency) 
		{
			this.dim1 = dim1;
			this.dim2 = dim2;
			this.angle = angle;
			this.startAt = startAt;
			this.separation = sep;
			// A null turn direction defaults to Right.
			if (td == null) this.turndirection = Leg.TurnDir.Right; else this.turndirection = (TurnDir) td;
			// Separation is assigned above, so these defaults can use it. For example, with
			// separation 100 and both distances null, d1 becomes 150 and d2 becomes 100.
			if (d1 == null) this.d1 = 1.5*this.separation; else this.d1 = ((double) d1);
			if (d2 == null) this.d2 = this.separation; else this.d2 = (double) d2;
		}
		
		public override Leg DeepCopy(Stage s)
		{
			// Copy from base Leg
			Leg l = base.DeepCopy(s);
			
			// Stays null when startAt is null, so the copy also has no start point. Otherwise
			// startAt must hold two non-null entries, because only indices 0 and 1 are copied.
			GPSCoords [] pts = null;
			
			// Deep copy of points is more complicated
			if (startAt != null)
			{
				pts = new GPSCoords[2];			
				pts[0] = startAt[0].DeepCopy(); 				
				pts[1] = startAt[1].DeepCopy();
			}

			// Cast down to ScanLeg
			BasicScan n = new BasicScan(l.stage,
			                        l.id, l.destination, l.nextid, l.previd, (ContingencyList) l.emergency, 
			                        dim1, dim2, angle, separation, turndirection, d1, d2, pts);

			// turndirection, d1 and d2 are passed as values rather than null. The copy therefore
			// keeps them as they are instead of recomputing defaults from separation.
			return n;					
		}							
		
		protected override string XsiType
		{
			get { return "fp:BasicScanLeg"; }
		}
		
		public override XmlElement AppendXml(XmlElement legsElement)
		{		
			// The base returns this leg's element, and the scan-specific children are appended to
			// it.
			XmlElement element = base.AppendXml(legsElement);
			
			// dim1 and dim2				
			XmlHelper.AddElement(element, "dim1", dim1.ToString(CultureInfo.InvariantCulture));
			XmlHelper.AddElement(element, "dim2", dim2.ToString(CultureInfo.InvariantCulture));
			
			// angle
			XmlHelper.AddElement(element, "angle", this.angle.ToString(CultureInfo.InvariantCulture));
							
			// separation
			XmlHelper.AddElement(element, "separation", this.separation.ToString(CultureInfo.InvariantCulture));

			// startAt
			if (StartAt != null && StartAt[0] != null && StartAt[1] != null) 
			{
				// Written as two signed decimal-degree numbers separated by a space, where South
				// and West are negative. For example, 40°30'0"S becomes -40.5.
				string gpss = string.Format("{0} {1}",
				                            StartAt[0].AsDouble(),
				                            StartAt[1].AsDouble());
				                            
					   
				XmlHelper.AddElement(element, "startAt", gpss);				
			}
			
			return element;			
		}				
	}
}
