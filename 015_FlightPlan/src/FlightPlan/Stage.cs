using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Utils;
using log4net;


namespace FlightPlan
{
	/// <summary>
	/// Summary description for Stage.
	/// </summary>
	public class Stage
	{

		private static readonly ILog log =
			LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		
		//---------------------------------------------------------------------
		//	Sub-classes deriving from this class 
		//---------------------------------------------------------------------

		/// <summary>
		/// Checking for Taxi stage
		/// </summary>
		private static class Taxi
		{
			public static void Check(Stage s)
			{
			}			
		}

		/// <summary>
		/// Checking for TakeOff stage
		/// </summary>
		private static class TakeOff
		{
			public static void Check(Stage s)
			{
			}			
		}

		//---------------------------------------------------------------------
		//	Enums 
		//---------------------------------------------------------------------

		//---------------------------------------------------------------------
		//	Definition for stage types
		//---------------------------------------------------------------------
		public enum Type
		{
			Taxi, TakeOff, Departure, Route, Mission, Arrival, Approach, Land
		}
		public static Type StringToType(string stype)
		{
			// Matching is exact and case-sensitive; any other text, null included, throws.
			if (stype == "Taxi") 
				return Type.Taxi;
			else if (stype == "TakeOff")
				return Type.TakeOff;
			else if (stype == "Departure")
				return Type.Departure;
			else if (stype == "Route")
				return Type.Route;
			else if (stype == "Mission")
				return Type.Mission;
			else if (stype == "Arrival")
				return Type.Arrival;
			else if (stype == "Approach")
				return Type.Approach;
			else if (stype == "Land")
				return Type.Land;
			else
				throw new Exception(String.Format("Invalid stage type {0}.",stype));
		}
		public static string TypeToString(Type t)
		{
			switch (t)
			{
				case Type.Taxi:
					return "Taxi";
				case Type.TakeOff:
					return "TakeOff";
				case Type.Departure:
					return "Departure";
				case Type.Route:
					return "Route";
				case Type.Mission:
					return "Mission";
				case Type.Arrival:
					return "Arrival";
				case Type.Approach:
					return "Approach";
				case Type.Land:
					return "Land";
				default:
					throw new Exception("Unknown type.");				
			}
		}

		//---------------------------------------------------------------------
		//	Private members  
		//---------------------------------------------------------------------

		private FlightPlan _fp = null;
		public string id;											// Stage id.
		public string name;											// Stage name.
		public string description;									// Description.
		public Type type;											// Type of stage
		public bool manualOnly;										// Manual only stage?
		private bool _ignore;										// To indicate the stage should be ignored
	    private string _xmlComment = null;							// Comment to precede the xml
		
		private LegsCollection _legsCol = null;						// A repository to access legs by their id.

		public List<Leg> initialLegs;								// Initial legs
		public List<Leg> finalLegs;									// Final legs

		//---------------------------------------------------------------------
		//	Accessors 
		//---------------------------------------------------------------------

		public	string ID { get { return id; } set { id = value; } }		
		public	string Name { get { return name; } set { name = value; } }
		public	string Description { get { return description; } set { description = value; } }
		public	bool ManualOnly { get { return manualOnly; } set { manualOnly = value; } }
		public	bool Ignore { get { return _ignore; } set { _ignore = value; } }		// To indicate the stage should be ignored
		public	string XmlComment { get { return _xmlComment; } set { _xmlComment = value; } }

		//---------------------------------------------------------------------
		//	Read only property  
		//---------------------------------------------------------------------

		public FlightPlan flightPlan
		{
			get {	return _fp;	}
		}

		public LegsCollection legsCol
		{
			get {	return _legsCol;	}		
		}
		  
		//---------------------------------------------------------------------
		//	Constructors 
		//---------------------------------------------------------------------
						
		public Stage(FlightPlan fp)
		{
			_fp = fp;
			_legsCol = new LegsCollection();
			initialLegs = new List<Leg>();
			finalLegs = new List<Leg>();
			_ignore = false; 
		}
		
		//---------------------------------------------------------------------
		//	Methods 
		//---------------------------------------------------------------------

		private string not_found_msg = "Flight plan contains a reference ({0}) to a non-existing leg, check spelling.";
		
		/// <summary>
		/// Categorise the stage type to call the appropriate function
		/// </summary>
		public void Check()
		{
			switch(type)
			{
				case Type.Taxi:
					Taxi.Check(this);
					break;
				case Type.TakeOff:
					TakeOff.Check(this);
					break;
			}
		}
		
		//---------------------------------------------------------------------
		//	Legs collection 
		//---------------------------------------------------------------------

		public void Add(Leg l)
		{			
			_legsCol.Add(l);			
		}

		//---------------------------------------------------------------------
		//	Initial/final legs
		//---------------------------------------------------------------------

		public void ClearInitials()
		{
			initialLegs.Clear();
		}
		
		/// <summary>
		/// Looks the leg up by id, so the leg must already be added with Add; an unknown id throws
		/// KeyNotFoundException with the id in the message.
		/// </summary>
		public void AddInitial(string legId)
		{			
			try {
				initialLegs.Add(legsCol[legId]);
			} catch (KeyNotFoundException e) {
				throw new KeyNotFoundException(String.Format(not_found_msg,legId),e);
			}	
		}

		public void ClearFinals()
		{
			finalLegs.Clear();
		}
		
		public void AddFinal(string legId)
		{			
			try {
				finalLegs.Add(legsCol[legId]);
			} catch (KeyNotFoundException e) {
				throw new KeyNotFoundException(String.Format(not_found_msg,legId),e);
			}	
		}

		/// <summary>
		/// Updates parent, first, last and body if leg is an iterative leg
		/// </summary>
		private void UpdateControlLegsReferences()
		{
			// Links each iterative leg to its body, first and last, and each TO or intersection
			// leg to its listed next and prev legs; any id missing from legsCol throws
			// KeyNotFoundException naming it.
			log.DebugFormat("Updating parents, first, last and body");	
			foreach (Leg currentLeg in legsCol) 
			{
				log.DebugFormat("\t Leg is {0}",currentLeg.id);	

				if (currentLeg is IterativeLeg) 
				{
					IterativeLeg currentIterativeLeg = currentLeg as IterativeLeg;

					// Parent (not known the first time when child is created but after
					// creation of iterative leg it is known)
					foreach (string legId in currentIterativeLeg.bodyRefs)
					{
						try {						
							// A leg listed in the bodies of two iterative legs keeps the parent of
							// whichever is visited last.
							legsCol[legId].parent = currentIterativeLeg;							
							currentIterativeLeg.body.Add(legsCol[legId]);
						} catch (KeyNotFoundException e) {
							throw new KeyNotFoundException(String.Format(not_found_msg,legId),e);
						}							
					}
				
					// First and Last 
					try {						
						currentIterativeLeg.first = legsCol[currentIterativeLeg.firstId];						
					} catch (KeyNotFoundException e) {
						throw new KeyNotFoundException(String.Format(not_found_msg,currentIterativeLeg.firstId),e);
					}												
					try {						
						currentIterativeLeg.last = legsCol[currentIterativeLeg.lastId];						
					} catch (KeyNotFoundException e) {
						throw new KeyNotFoundException(String.Format(not_found_msg,currentIterativeLeg.lastId),e);
					}																
				}
				
				// TO legs
				if (currentLeg is TOLeg) 
				{
					TOLeg to = currentLeg as TOLeg;					
					
					// Next links (nextList)
					if (to.nextRefs != null)
					{						
						foreach (string legId in to.nextRefs)
						{								
							try {						
								// The literal string "null" in a TO leg's next list marks the end
								// of the stage, so it is skipped rather than looked up.
								if (legId != "null")
									to.nextList.Add(legsCol[legId]);								
							} catch (KeyNotFoundException e) {
								throw new KeyNotFoundException(String.Format(not_found_msg,legId),e);
							}							
						}
					}
				}

				// LA leg
				if (currentLeg is LALeg) {}

				// Intersection leg
				if(currentLeg is IntersectionLeg) 
				{
					IntersectionLeg intersectionLeg = currentLeg as IntersectionLeg;		
					
					// Next links (nextList)
					if (intersectionLeg.nextRefs != null)
					{						
						foreach (string legId in intersectionLeg.nextRefs)
						{	
							try {						
								intersectionLeg.nextList.Add(
									legsCol[legId]);
							} catch (KeyNotFoundException e) {
								throw new KeyNotFoundException(String.Format(not_found_msg,legId),e);
							}													
						}
					}

					// Previous links (prevList)
					if (intersectionLeg.prevRefs != null)
					{						
						foreach (string legId in intersectionLeg.prevRefs)
						{				
							try {						
								intersectionLeg.prevList.Add(
									legsCol[legId]);
							} catch (KeyNotFoundException e) {
								throw new KeyNotFoundException(String.Format(not_found_msg,legId),e);
							}															
						}	
					}						
				}				
																																												
			}				
		}

		/// <summary>
		/// Update prev based on next
		/// </summary>
		private void UpdatePrevReference(Leg current, Leg next)
		{
			// An intersection leg can be reached from several legs; prev is set only while exactly
			// one is known and is cleared to null once a second one appears, so callers must then
			// use prevList.
			if (next is IntersectionLeg) 
			{
				IntersectionLeg nex = next as IntersectionLeg;
				if (!nex.prevList.Contains(current))
					nex.prevList.Add(current);
				if (nex.prevList.Count == 1)
					nex.prev = current;
				else 
					nex.prev = null;
			} else
				next.prev = current;			
		}

		/// <summary>
		/// Updates prev and next references
		/// </summary>
		private void UpdateNextPrevReferences()
		{
			// Sets next on every leg and prev on the leg it points to; a leg with no next must be
			// a final leg, the last body leg of an iterative leg, or an intersection leg.
			log.DebugFormat("Updating next and prev");	

			foreach (Leg currentLeg in legsCol) 
			{
														
				// Check if type is TO and if the TO has endOP. 
				// If it has, then update the nextId in accordance with
				// endOP result.
				if (currentLeg is TOLeg)
				{
					TOLeg to = currentLeg as TOLeg;
					// If market I know next id, else is the end of the stage
					string next = to.nextRefs[to.endOP.GetResult()] as string;
					if (next != "null") 
					{
						to.nextid = next;
					} else
						to.nextid = null;
				}
				
				//
				// We use next and prev references:
				// -> .next is used to point to next leg in normal flight
				// -> .prev is used to point to the previous leg in normal flight (allows going back)
				
				if (currentLeg.nextid != null) {
		
															
					// A final leg's successor lies in the next stage and is found through the
					// flight plan, so naming one here is an error.
					if (finalLegs.Contains(currentLeg))
					{
						string msg = string.Format("Next leg of final leg {0} cannot be explicitly assigned.",currentLeg.id);
						throw new Exception(msg);
					}
						                									
					try {											
						currentLeg.next = legsCol[currentLeg.nextid];	// Set next
						
						if (currentLeg is IntersectionLeg)
						{
							IntersectionLeg il = currentLeg as IntersectionLeg;	
							
							LegsCollection nl = il.NextList;
							
							// An empty next list puts no limit on the default; otherwise the
							// default must be one of the listed next legs.
							if (nl.Count > 0)
							{
								if (!nl.Contains(currentLeg.next))
								{
									string msg = string.Format("Default leg {0} of {1} not found in next legs list.",currentLeg.nextid,currentLeg.ID);
									throw new Exception(msg);
								}
							}
							
							// Next done depending on the actual result of the condition
							foreach (Leg l in (currentLeg as IntersectionLeg).NextList)
								UpdatePrevReference(currentLeg,l);								
						}						 					
						
						// Prev is always the same, no conditions
						UpdatePrevReference(currentLeg,currentLeg.next);
						
					} catch (KeyNotFoundException e) {
						throw new KeyNotFoundException(String.Format(not_found_msg,currentLeg.nextid),e);
					}

				} else 
				{					
					
					// The current leg was not linked explicitly, else it has been linked
					// though it may itself be the last leg. We can check for that because
					// 'next' has not been set.

					if (currentLeg is IntersectionLeg)
					{
						IntersectionLeg icl = currentLeg as IntersectionLeg;
						
						// An intersection leg with one next becomes
						// default
						if (icl.NextList.Count == 1)
							currentLeg.next = icl.NextList[0];
						
						foreach (Leg l in icl.NextList)
							UpdatePrevReference(currentLeg,l);
					} else
					{
						// Not a final leg then, we are done trying to establish in which way 
						if (!finalLegs.Contains(currentLeg)) 
						{
							// If the leg is last of iterative, then next is first of
							// iterative 
							if (currentLeg.parent is IterativeLeg &&
							    (currentLeg.parent as IterativeLeg).last == currentLeg) 
							{								
								// Closes the loop: after the last body leg, flight returns to the
								// first body leg.
								currentLeg.next = 
									(currentLeg.parent as IterativeLeg).first;
							} else {

								string msg = string.Format("Next leg of {0} not specified.",currentLeg.id);								
								throw new Exception(msg);
							}					
						}	
					}
				} 
				
			}
		}		

		/// <summary>
		/// Update these references:
		/// 1. Parents, firsts, bodies and lasts (control legs only, no next/prev)
		/// 2. Next/prev legs 
		/// </summary>
		public void UpdateReferences()
		{
			log.DebugFormat("Running UpdateGraph (stage {0})",id);	
			
			// Must run before UpdateNextPrevReferences: the last body leg of an iterative leg gets
			// first as its next only once parent and last are set.
			UpdateControlLegsReferences();
			UpdateNextPrevReferences();			
		}

		/// <summary>
		/// The next leg to the final leg l
		/// </summary>
		/// <param name="l"></param>
		/// <returns>next leg, may be the last leg of the flight plan</returns>
		public Leg GetNextToFinal(Leg l)
		{
			// Only a final leg has its successor in another stage; its position in finalLegs picks
			// the initial leg of the same position in the next stage that is not ignored.
			if (finalLegs.IndexOf(l) == -1) 
				throw new Exception(string.Format("Leg {0} should be final.",l.ID));

			// Get next initial for this stage in flight plan, skipping stages that should be ignored.
			return flightPlan.GetNextToFinal(this,l);
		}

		/// <summary>
		/// The previous leg to the initial leg l
		/// </summary>
		/// <param name="l"></param>
		/// <returns>prev leg, may be the first leg of the flight plan</returns>
		public Leg GetPrev(Leg l)
		{									
			// A null prev means the leg is entered from the previous stage, so it must be an
			// initial leg; its position in initialLegs picks the final leg of the same position in
			// the earlier stage.
			if (l.prev == null)
			{
				if (initialLegs.IndexOf(l) == -1) 
					throw new Exception(string.Format("Leg {0} should be initial.",l.ID));
  			
				return flightPlan.GetPrevToInitial(this,l);			
			} else
				return l.prev;			
		}

		//---------------------------------------------------------------------
		//	Accessors 
		//---------------------------------------------------------------------
				
		public Leg GetInitialLeg(int il)
		{
			return initialLegs[il];
		}
		
		public int GetIndexOfInitial(Leg l)
		{
			return initialLegs.IndexOf(l);
		}
		
		public Leg GetFinalLeg(int fl)
		{
			return finalLegs[fl];
		}
		
		public int GetIndexOfFinal(Leg l)
		{
			return finalLegs.IndexOf(l);
		}
						
		//---------------------------------------------------------------------
		//	Print, deep copy, and xml appending
		//---------------------------------------------------------------------

		/// <summary>
		/// Checks if leg exists in stage
		/// </summary>
		/// <param name="l">leg</param>
		/// <returns>true if leg exists in stage</returns>
		public bool Contains(Leg l)
		{
			foreach (Leg al in _legsCol) 
				if (al == l)
					return true;	
			return false;
		}

		public ArrayList FindCondition(string condId)
		{
			ArrayList legs = new ArrayList();
			
			foreach (Leg l in _legsCol)
				if (l.DependsOnCondition(condId))
					legs.Add(l);
			
			return legs;
		}

		public override string ToString()
		{
			string str = "";
			str += "stage id: " + id + "\n";
			str += "name: " + name + "\n";
			str += "description: " + description + "\n";
			
			int i = 0;
			// Loop runs to Count-1 so no newline follows the last leg; with no legs only the
			// header lines are returned.
			for(; i < legsCol.Count-1; i++)
		    {
		    	str += legsCol[i].ToString() + "\n";
		    }
		    
		    if (legsCol.Count > 0)
		    	str += legsCol[i].ToString();
		    
		    return str;
		}
		
		/// <summary>
		/// Copies legs first, then re-adds initial and final legs by id so they point at the
		/// copies, then rebuilds links inside the stage; Ignore and XmlComment are not copied.
		/// </summary>
		public Stage DeepCopy(FlightPlan fp)
		{
			Stage stg = new Stage(fp);

			// Simple data types first
			stg.description = description == null ? null : String.Copy(description);
			stg.id = String.Copy(id);			
			stg.manualOnly = manualOnly;
			stg.name = name == null ? null : String.Copy(name);
			stg.type = type;
			
			// Legs and references. We must echo the structure of stage legs
			// at this point. No prev and no next references are established here, 
			// which must be done at plan copy time as next/prev references can
			// exist on different stages.
			
			// _legs
			foreach (Leg l_ in _legsCol)
			{
				Leg l = l_;
				stg.Add(l.DeepCopy(stg));				
			}
			
			// initialLegs
			foreach (Leg l_ in initialLegs)
			{
				Leg l = l_;
				stg.AddInitial(l.id);
			}
			
			// finalLegs			
			foreach (Leg l_ in finalLegs)
			{
				Leg l = l_;
				stg.AddFinal(l.id);
			}
						
			// Updates references (parents, first, bodies, last, next, prev)
			stg.UpdateReferences();
																																	
			return stg;															
		}
		
		/// <summary>
		/// Internal function to convert a list of legId into a list of space
		/// separated ids
		/// </summary>
		/// <param name="legs"></param>
		/// <returns></returns>
		private string GetInnerXmlLegsIds(List<Leg> legs) 
		{
			// Produces ids joined by single spaces, for example legs A, B, C give "A B C"; a null
			// or empty list gives "".
			if (legs == null || legs.Count == 0)
			{
				return "";
			} else {
				string il_ids = "";
				int il_num = legs.Count;
				for(int i=0; i<il_num; i++)
				{
					il_ids += legs[i].ID;
					if (i < il_num-1)
						il_ids += " ";
				}
				return il_ids;
			}
		}
		
		private string GetInnerXmlInitialLegsIds()
		{
			return GetInnerXmlLegsIds(initialLegs);
		}
		
		private string GetInnerXmlFinalLegsIds()
		{
			return GetInnerXmlLegsIds(finalLegs);
		}

		public virtual void AppendXml(XmlElement stagesElement)
		{
			if (stagesElement == null) 
				throw new ArgumentNullException("stagesElement");
			
			// Stage
			XmlElement element = stagesElement.OwnerDocument.CreateElement("stage");
			// manualOnly and ignore are written only when true; readers must treat a missing
			// attribute as false.
			element.SetAttribute("id", ID);
			if (ManualOnly)
			{
				element.SetAttribute("manualOnly", "true");
			}
			element.SetAttribute("type", TypeToString(type));
			if (Ignore)
			{
				element.SetAttribute("ignore", "true");
			}

			// Null and empty both end up as an empty element, so the name and description elements
			// are always written.
			string name = (this.name != null && this.name!="") ? this.name : "";
			string description = (this.description != null && this.description!="") ? this.description : "";
			XmlHelper.AddElement(element, "name", name);
			XmlHelper.AddElement(element, "description", description);

			// legs, initialLegs and finalLegs elements are written only when non-empty, so a stage
			// with no legs writes just its attributes, name and description.
			if (legsCol != null && legsCol.Count > 0)			
				legsCol.AppendXml(element);
						
			if (initialLegs != null && initialLegs.Count > 0) 
				XmlHelper.AddElement(element, 
				                     "initialLegs", GetInnerXmlInitialLegsIds());

			if (finalLegs != null && finalLegs.Count > 0) 
				XmlHelper.AddElement(element, 
				                     "finalLegs",GetInnerXmlFinalLegsIds());

			stagesElement.AppendChild(element);

		}		
	}
}
