/*
 * Holds a fixed waypoint's id, name, description and latitude/longitude pair, all set once by the
 * constructor and exposed read-only. RwyFix adds altitude, heading and length. DeepCopy clones
 * shallowly and then replaces each string and coordinate reference, so the copy shares no
 * reference fields with the source. AppendXml builds one "Fix" element in the parent's document:
 * the id goes in as an attribute and the other values as child text elements. The runway variant
 * also writes an xsi type attribute and three numeric children.
 */
using System;
using System.Globalization;
using System.Xml;

/// \file Fix.cs
/// \class Fix
/// \brief Containes informations about a flight plan fixed waypoint. 
/// <para>This includes the ID, the name, the description and the coordinates of the fix. </para>
///
namespace FlightPlan {

    /// <summary>
    /// The fields are protected so that RwyFix.DeepCopy can reassign them on its clone.
    /// </summary>
    public class Fix
    {
        protected string _id;
        protected string _name;
        protected string _desc;

        /// <summary>
        /// CoordinatesToStr refuses to run unless both coordinates are non-null.
        /// </summary>
        protected GPSCoords _lat;
        protected GPSCoords _lon;

        public string Id
        {
            get { return _id; }
        }
        public string Name
        {
            get { return _name; }
        }
        public string Description
        {
            get { return _desc; }
        }

        public GPSCoords Lat 
        {
            get { return _lat; }
        }
        public GPSCoords Lon
        {
            get { return _lon; }
        }

        /// <summary><see cref="FlightPlan.Fix"/>. </summary>
        public Fix (string id, string name, string desc, GPSCoords lat, GPSCoords lon)
        {
            // Arguments are stored as given, with no null checks. A null coordinate fails later,
            // in DeepCopy or CoordinatesToStr.
            _id = id;
            _name = name;
            _desc = desc;
            _lat = lat;
            _lon = lon;
        }

        /// <summary>
        /// MemberwiseClone copies every field of the runtime type, including a subclass's, and
        /// keeps that type, so the cast succeeds for subclasses too. The assignments below then
        /// detach the reference fields from the source.
        /// </summary>
        public virtual Fix DeepCopy()
        {
            Fix c = this.MemberwiseClone() as Fix;
            // String.Copy creates new string instances, so the clone shares no string references
            // with the original.
            c._desc = String.Copy (this._desc);
            c._id = String.Copy (this._id);
            // The coordinates are copied through GPSCoords.DeepCopy, so both must be non-null at
            // this point.
            c._lat = this._lat.DeepCopy ();
            c._lon = this._lon.DeepCopy ();
            c._name = String.Copy (this._name);
            return c;
        }

        /// <summary>
        /// Joins the two coordinates as decimal numbers with a single space. For example, 40.5 and
        /// -3.25 give "40.5 -3.25". The invariant culture keeps the decimal point a dot in every
        /// locale.
        /// </summary>
        public string CoordinatesToStr()
        {
            if ( this._lat == null ) throw new Exception ("The latitude can't be null");
            if ( this._lon == null ) throw new Exception ("The longitude can't be null");
            return string.Format (CultureInfo.InvariantCulture, "{0} {1}", this._lat.AsDouble(), this._lon.AsDouble());
        }

        //Appends <fix> XML Element to a given fixesElement.
        public virtual void AppendXml (XmlElement fixesElement)
        {
            if ( fixesElement == null ) throw new ArgumentNullException ("fixesElement");
			// The element is created by the parent's owning document, because XmlDocument only
			// accepts children that belong to the same document.
			XmlElement fxElement = fixesElement.OwnerDocument.CreateElement ("Fix");

			fxElement.SetAttribute ("id", this.Id);
			
			XmlHelper.AddElement (fxElement, "name", this.Name);
			XmlHelper.AddElement (fxElement, "description", this.Description);
			// CoordinatesToStr can throw here, and it does so before anything is attached to the
			// parent.
			XmlHelper.AddElement (fxElement, "coordinates", this.CoordinatesToStr());
			
			// Attaching comes last, so a failure in any earlier step leaves fixesElement
			// unchanged.
			fixesElement.AppendChild (fxElement);
		}
	}

    /// <summary>
    /// Adds three doubles that are stored and serialised exactly as given.
    /// </summary>
    public class RwyFix : Fix
    {
        private double _alt;
        private double _head;
        private double _len;

        public double Altitude
        {
            get { return _alt; }
        }
        public double Heading
        {
            get { return _head; }
        }
        public double Length
        {
            get { return _len; }
        }

        public RwyFix(string id, string name, string desc, GPSCoords lat, GPSCoords lon, double alt, double head, double len)
            : base(id, name, desc, lat, lon)
        {
            _alt = alt;
            _head = head;
            _len = len;
        }

        /// <summary>
        /// MemberwiseClone already copies the three doubles by value, so only the reference fields
        /// need replacing.
        /// </summary>
        public override Fix DeepCopy()
        {
            RwyFix c = this.MemberwiseClone() as RwyFix;
            c._desc = String.Copy(this._desc);
            c._id = String.Copy(this._id);
            c._lat = this._lat.DeepCopy();
            c._lon = this._lon.DeepCopy();
            c._name = String.Copy(this._name);
            return c;
        }

        // Appends <fix> XML Element to a given fixesElement.
        public override void AppendXml (XmlElement fixesElement)
        {
            if ( fixesElement == null ) throw new ArgumentNullException ("fixesElement");

			// Uses the same element name as the base class. The type attribute set below is what
			// marks it as a runway fix.
			XmlElement fxElement = fixesElement.OwnerDocument.CreateElement ("Fix");

			// Add attributes to the fix
			fxElement.SetAttribute ("id", this.Id);
			
			// consult http://www.w3.org/TR/xmlschema-0/ for info about the xs:instance schema
			fxElement.SetAttribute ("type", XMLFPParser.xs_instance_ns, "fp:RwyFixType");

			XmlHelper.AddElement (fxElement, "name", this.Name);
			XmlHelper.AddElement (fxElement, "description", this.Description);
			XmlHelper.AddElement (fxElement, "coordinates", this.CoordinatesToStr());

            // Here add the RwyFixType Specific childs
            XmlHelper.AddElement (fxElement, "altitude", this.Altitude.ToString(CultureInfo.InvariantCulture));
            // With the invariant culture, 3.5 is written as "3.5" and never as "3,5".
            XmlHelper.AddElement (fxElement, "heading", this.Heading.ToString(CultureInfo.InvariantCulture));
            XmlHelper.AddElement (fxElement, "length", this.Length.ToString(CultureInfo.InvariantCulture));

			fixesElement.AppendChild (fxElement);
		}
    }
}
