namespace FlightPlan {
	using System;
	using System.Collections.Generic;
	using System.Xml;
	

	/// <summary> This class gives access to individual <tt>Stage</tt> instances in a flight plan.
	/// This class inherits from <tt>List</tt> and enhances its functionality by providing method (i.e.: AppendXml)
	/// that work with the flight plan specifically.</summary>
	public class StageList : List<Stage> {
		
		/// <summary> Constructor for the StageList class. It initializes the stage list as empty.</summary>
		public StageList() {}
		
		/// <summary>
		/// Makes a deep copy of this stage list.
		/// </summary> 
		public StageList DeepCopy(FlightPlan fp) {
			// Each stage is copied against fp, so the copy refers to the target flight plan
			// instead of the source.
			StageList result = new StageList();
			foreach(Stage s in this) {
				result.Add(s.DeepCopy(fp));
			}
			return result;
		}
		
		/// <summary>
		/// Appends XML to the given mainFP element.
		/// 
		/// The 'stages' element will be created.
		/// </summary>
		public void AppendXml(XmlElement mainFpElement) {
			if(mainFpElement == null) throw new ArgumentNullException("fpElement");
			// A new stages element is created on every call, so calling twice gives duplicate
			// elements.
			XmlElement stagesElement = XmlHelper.AddElement(mainFpElement, "stages", null);
			// Stages are written in list order.
			foreach(Stage s in this) {
				s.AppendXml(stagesElement);
			}
		}
	}
}
