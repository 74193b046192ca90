/*
 * EmergencyCollection holds Emergency entries keyed by their Id, so items can be looked up by id.
 * Because it is a KeyedCollection, adding a second entry with the same Id throws. DeepCopy on the
 * collection copies each emergency into a new collection. Each copy has new strings but still
 * refers to the same FlightPlan object.
 */
namespace FlightPlan {
	using System;
	using System.Xml;
	using System.Collections.ObjectModel;

	public class EmergencyCollection : KeyedCollection<string, Emergency> {

		public EmergencyCollection()
			: base() {
		}

		/// <summary>
		/// The key comes from Emergency.Id, which has no setter, so a stored item cannot change its
		/// key through this class.
		/// </summary>
		protected override string GetKeyForItem(Emergency item) {
			return item.Id;
		}

		public EmergencyCollection DeepCopy() {
			EmergencyCollection copy = new EmergencyCollection();
			foreach (Emergency emergency in this) {
				copy.Add(emergency.DeepCopy());
			}
			return copy;
		}

		/// <summary>
		/// Adds a comment and then an EmergencyPlans element under fpElement. A null parent throws.
		/// </summary>
		public void AppendXml(XmlElement fpElement) {
			if (fpElement == null)
				throw new ArgumentNullException("fpElement");
			XmlHelper.AddComment(fpElement, "List of emergency flight plans");
			XmlElement emergenciesElement = XmlHelper.AddElement(fpElement, "EmergencyPlans", null);
		}
	}

	public class Emergency {
		protected string _id;
		protected string _name;
		protected string _desc;
		protected string _filename;
		protected FlightPlan _fp;

		/// <summary>
		/// Read-only; it is set only in the constructor because it is the key used by
		/// EmergencyCollection.
		/// </summary>
		public string Id { get { return _id; } }
		public string Name {
			get { return _name; }
			set { _name = value; }
		}
		public string Description {
			get { return _desc; }
			set { _desc = value; }
		}
		public string Filename {
			get { return _filename; }
			set { _filename = value; }
		}
		public FlightPlan Fp {
			get { return _fp; }
			set { _fp = value; }
		}

		public Emergency(string id, string name, string desc, string filename, FlightPlan fp) {
			_id = id;
			_name = name;
			_desc = desc;
			_filename = filename;
			_fp = fp;
		}

		/// <summary>
		/// Clones the object and then replaces each string field with a copy.
		/// </summary>
		public virtual Emergency DeepCopy() {
			Emergency copy = MemberwiseClone() as Emergency;
			copy._desc = String.Copy(_desc);
			copy._id = String.Copy(_id);
			copy._name = String.Copy(_name);
			copy._filename = String.Copy(_filename);
			copy._fp = _fp;		// not deep copy in this approach
			return copy;
		}
	}
}
