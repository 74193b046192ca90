using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

using Utils;

namespace FlightPlan
{
    /// <summary>
    /// Represents a flight plan
    /// </summary>
    public class FlightPlan
    {
        // OPF of the FlightPlan
        public string id;
        public string name;
        public string description;
		private Locale locale_info;
        public string type;
        
        // An optional collection of Fixes defined in the flight plan.
        private FixesCollection fixes;
        private EmergencyCollection emergencies;
				
		// The collection of stages that compose the flight plan
		private StageList _stages;

        //---------------------------------------------------------------------
        //	Read-only properties (the ones that can be decided at design time)
        //---------------------------------------------------------------------

		public Locale LocaleInfo
		{
			get { return locale_info; }
		}
		
        public string Type
        {
            get { return type; }
            set { type = value; }
        }
        public FixesCollection Fixes
        {
            get { return fixes; }
        }
        public EmergencyCollection Emergencies
        {
            get { return emergencies; }
        }		        
        public StageList stages
        {
            get { return _stages; }
        }
        
        //---------------------------------------------------------------------
        //	Constructors   
        //---------------------------------------------------------------------

        public FlightPlan()
        {
        	locale_info = new Locale();
            fixes = new FixesCollection(); 
			type = "STD";
			_stages = new StageList();
        }
                
        //---------------------------------------------------------------------
        //	Methods   
        //---------------------------------------------------------------------
                
		public Stage FindStage(string stageId)
		{
			foreach (Stage s in stages)
			{
				if (s.id == stageId) 
					return s;
			}
			return null;
		}
		
		public Leg FindLeg(string legId)
		{
			foreach (Stage s in stages)
			{
				if (s.legsCol.Contains(legId)) 
					return s.legsCol[legId];
			}
			return null;
		}
		
		/// <summary>
		/// Looks for a condition in the flight plan
		/// </summary>
		/// <param name="condId"></param>
		/// <returns></returns>
		public ArrayList FindCondition(string condId)
		{
			ArrayList legs = new ArrayList();
			foreach (Stage s in stages) 
				legs.AddRange(s.FindCondition(condId));	
			return legs;				
		}
		
		public void Check()
		{
			foreach (Stage s in stages) s.Check();
		}		

		/// <summary>
		/// Read only accessor to the FIRST initial leg of the flight plan
		/// </summary>
		/// <param name="il"> ind the index of the initial leg in the collection of initial legs</param>
		/// <returns></returns>
		public Leg GetInitialLeg(int il)
		{
			// Uses the first stage even if it is ignored, and throws when there are no stages.
			return stages[0].GetInitialLeg(il);
		}
		
		public Leg GetNextToFinal(Stage s, Leg l)
		{
			// Get index of the stage found
			bool found = false;
			int fs = 0;
			// Find index of current stage in flight plan
			while (fs < stages.Count && !found) 
			{
				// Stages are matched by reference, so a stage from a copied plan is not found in
				// the source plan.
				found = (stages[fs] == s);
				
				if (!found) fs++;
			}
			if (!found) throw new Exception("Stage not found.");
			
			int cs = fs;
			// Inspect the following stages for availability
			if (fs < stages.Count-1) 
			{
				while (fs < stages.Count-1 && stages[fs+1].Ignore) fs++;
			}
			
			if (fs < stages.Count-1) 
				return stages[fs+1].GetInitialLeg(stages[cs].GetIndexOfFinal(l));
			else
				return null;									
		}
		
		/// <returns>To manage stages ignoring the returned stage can be empty in which 
		/// case prev must call recursively :(</returns>
		public Leg GetPrevToInitial(Stage s, Leg l)
		{
			// Get index of the stage found
			bool found = false;
			int fs = 0;
			// Find index of current stage in flight plan
			while (fs < stages.Count && !found) 
			{
				found = (stages[fs] == s);
				
				if (!found) fs++;
			}
			if (!found) throw new Exception("Stage not found.");
			
			int cs = fs;
			// Inspect the previous stages for availability
			if (fs > 0) 
			{
				while (fs > 0 && stages[fs-1].Ignore) fs--;
			}
			
			if (fs > 0) 
			{
				return stages[fs-1].GetFinalLeg(stages[cs].GetIndexOfInitial(l));
			} else
				return null;						
		}

        public override string ToString()
        {
            string str = "";

            str += "fp id: " + id + "\n";
            str += "name: " + name + "\n";
            str += "description: " + description + "\n";

            // stages			
            int i = 0;			
            for (; i < stages.Count - 1; i++)
			{
				str += stages[i].ToString() + "\n";
			}
			if (stages.Count > 0)
				str += stages[i].ToString();

            return str;
        }       	

		//---------------------------------------------------------------------
		//	Deep copy 
		//---------------------------------------------------------------------
        
		/// <summary>
		/// Makes a copy of a flight plan
		/// </summary>
		/// <returns></returns>		
		public FlightPlan DeepCopy()
		{
			// The shallow clone shares locale_info and type with the source; emergencies is set to
			// null in the copy.
			FlightPlan fp = this.MemberwiseClone() as FlightPlan;
									
			// description
			fp.description = this.description == null ? null : String.Copy(this.description);
						
			// fixes
			fp.fixes = this.fixes.DeepCopy();  
			
			// emergencies
			fp.emergencies = null; 
						
			fp.id = this.id == null ? null : String.Copy(this.id);
			fp.name = this.name == null ? null : String.Copy(this.name);						
			
			// stages
			// ---------------------------------------------------------------------
			fp._stages = this._stages.DeepCopy(fp);

			return fp;
		}
		
		public XmlElement GetXmlElement(XmlDocument xmlDoc)
		{
			// Get the element
			XmlElement element = xmlDoc.CreateElement("FlightPlan");

			// Assign namespaces
			element.SetAttribute("xmlns:fp",XMLFPParser.xs_flightplan_ns);
			element.SetAttribute("xmlns:xsi",XMLFPParser.xs_instance_ns);
			element.SetAttribute("xsi:schemaLocation",XMLFPParser.xs_flightplan_ns + @" file:/home/user/Development/imp/src/fpspec/1.1/FlightPlan-1.1.xsd");

			// Local information
			locale_info.AppendXml(element);
			
			// Fixes
			if (fixes == null) fixes = new FixesCollection();			
			Fixes.AppendXml(element);

			// Emergencies
			if (emergencies == null) emergencies = new EmergencyCollection();
			Emergencies.AppendXml(element);		
					
			// -----------------------------------------------------------
			// Main plan
			// -----------------------------------------------------------
			
			// The following element might be moved to one above to allow segmentation of the flight-plan 
			// into blocks that cannot be modified by the operator.
			XmlHelper.AddComment(element,"Main Flight Plan");

			XmlElement elem_flightplan = XmlHelper.AddElement(element,"MainFP",null);
			elem_flightplan.SetAttribute("id",id);
						
			// name, desc
			XmlHelper.AddElement(elem_flightplan,"name",name);
			XmlHelper.AddElement(elem_flightplan,"description",description);													
			
			// Stages
			if (_stages == null) _stages = new StageList();			
			stages.AppendXml(elem_flightplan);
			
			return element;
		}

		/// <summary>
		/// Insted of having to handle differences within the different types of legs, this
		/// routine looks at all the legs of the flight plan and returns the ones that have a waypoint.
		/// A waypoints list is needed by the FFRoutes class that mocks the ff-routes.gpx of fgfs.
		/// </summary>
		/// <returns></returns>
		public Waypoint[] GetAllWayPoints()
		{
			List<Waypoint> wp = new List<Waypoint>();
			foreach (Fix f in fixes)
			{
				// Fixes become waypoints first, then leg destinations, so a fix used by a leg can
				// appear twice.
				Waypoint w = new Waypoint(null,null,f,false,null);
				wp.Add(w);
			}
			foreach (Stage s in stages)
			{
				foreach (Leg l in s.legsCol)
				{
					if (l.Destination != null)
					{
						wp.Add(l.Destination);
					}	
				}
			}
			return wp.ToArray();
		}
	}
}
