/*
 * Contingency records a contingency declaration that refers to another flight plan: the plan id,
 * the leg id, the type, the entry type, and a file name and flight plan that are filled in later.
 * The constructor rejects a missing plan id or a type outside the accepted values. ContingencyList
 * is a list of these declarations, and its DeepCopy copies each element through
 * Contingency.DeepCopy.
 */
namespace FlightPlan {
	using System;
	using System.Collections.Generic;
	
	public class Contingency {
		protected string _fpid;
		protected string _legid;
		protected string _type;
		protected string _entryType;
		protected string _filename;
		protected FlightPlan _fp;

		public string fpId {
			get { return _fpid; }
			set { _fpid = value; }
		}
		public string legId {
			get { return _legid; }
			set { _legid = value; }
		}
		public string type {
			get { return _type; }
			set { _type = value; }
		}
		public string entryType {
			get { return _entryType; }
			set { _entryType = value; }
		}
		public string Filename {
			get { return _filename; }
			set { _filename = value; }
		}
		public FlightPlan Fp {
			get { return _fp; }
			set { _fp = value; }
		}

		/// <summary>
		/// fpId and type are required and a missing one throws. legId and entryType may be null.
		/// Filename and Fp always start null.
		/// </summary>
		public Contingency(string fpId, string legId, string type, string entryType) {
			if (fpId == null)
				throw new Exception("Contingency declaration does not contain fligh plan Id.");
			_fpid = fpId;
			_legid = legId;

			if (type == null)
				throw new Exception("Contingency declaration does not contain its type definition.");

			if (type != "HOME" && type != "A-RUNWAY" && type != "C-RUNWAY" && type != "C-RUNWAY")
				throw new Exception("Contingency declaration does not contain its type definition.");			
			_type = type;
			_entryType = entryType;
			_filename = null;
			_fp = null;
		}

		/// <summary>
		/// MemberwiseClone keeps the runtime type, and the string fields are then replaced with
		/// copies. Nullable fields are checked first so a null stays null in the copy.
		/// </summary>
		public virtual Contingency DeepCopy() {
			Contingency copy = MemberwiseClone() as Contingency;
			copy._fpid = String.Copy(_fpid);
			copy._legid = null;
			if (_legid != null)
				copy._legid = String.Copy(_legid);
			copy._type = null;
			if (_type != null)
				copy._type = String.Copy(_type);
			copy._filename = null;
			if (_filename != null)
				copy._filename = String.Copy(_filename);
			copy._entryType = null;
			if (_entryType != null)
				copy._entryType = String.Copy(_entryType);
			copy._fp = _fp;		// not deep copy in this approach
			return copy;
		}
	}

	public class ContingencyList : List<Contingency> {
		public ContingencyList()
			: base() {
		}

		/// <summary>
		/// Builds a new list of element copies in the same order; an empty list yields an empty
		/// list.
		/// </summary>
		public ContingencyList DeepCopy() {
			ContingencyList copy = new ContingencyList();
			foreach (Contingency c in this)
				copy.Add(c.DeepCopy());
			return copy;
		}
	}
}
