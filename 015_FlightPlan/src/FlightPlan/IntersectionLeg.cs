/*
 * IntersectionLeg is a branching leg that stores the ids of its possible next legs and previous
 * legs. A Condition is required on either side that lists more than one id. The next leg is chosen
 * in one of two ways: SetField("next", id) selects an entry from nextList, or
 * AwaitsConditionResult selects the only candidate when no condition exists. Both nextList and
 * prevList start empty, so they must be filled with the actual Leg objects before any selection.
 */
using System;
#pragma warning disable 169, 649
namespace FlightPlan
{
	using System.Xml;
	using System.Collections;
	using log4net;

	public class IntersectionLeg : Leg {

		public Condition nextCond = null;
		public Condition NextCond { get {return nextCond;} set {nextCond=value;} }
		public LegsCollection nextList=null;
		public LegsCollection NextList {get {return nextList;} set {nextList=value;} }
		/// <summary>
		/// The strings in nextRefs are leg ids. nextList holds the Leg objects that those ids
		/// resolve to.
		/// </summary>
		public ArrayList nextRefs = null;     // contains all possible values for next
		public ArrayList NextRefs {get {return nextRefs;} set {nextRefs=value;} }

		public Condition prevCond = null;
		public Condition PrevCond { get {return prevCond;} set {prevCond=value;} }
		public LegsCollection prevList=null;
		public LegsCollection PrevList {get {return prevList;} set {prevList=value;} }
		public ArrayList prevRefs= null;
		public ArrayList PrevRefs {get {return prevRefs;} set {prevRefs=value;} }

		public IntersectionLeg(Stage stg, string id,
			Waypoint destination, string nextid, string previd, ContingencyList emergency,
			string nextCondId, ArrayList nextRefs,
			string prevCondId, ArrayList prevRefs)
			: base(stg, id, destination, nextid, previd, emergency) {
			// Both collections start empty even in a deep copy, because the constructor builds
			// them and the ids alone are copied.
			nextList = new LegsCollection();
			prevList = new LegsCollection();
		
			if (nextRefs != null) {
				this.nextRefs = new ArrayList();
				foreach (string nextref in nextRefs)
					this.nextRefs.Add(nextref);
				// With a single candidate no condition is needed. With two or more, a condition id
				// is mandatory and a missing one throws.
				if (nextRefs.Count>1) {
					if(nextCondId==null)
						throw new Exception("It is mandatory to specify a condition.");
					this.nextCond = new Condition(nextCondId);
				}
			}
			if (prevRefs != null) {
				this.prevRefs = new ArrayList();
				foreach (string prevref in prevRefs)
					this.prevRefs.Add(prevref);
				if (prevRefs.Count>1) {
					if(prevCondId==null)
						throw new Exception("It is mandatory to specify a condition.");
					this.prevCond = new Condition(prevCondId);
				}
			}
		}

		/// <summary>
		/// Copies the id lists and condition ids as new strings. The new constructor then rebuilds
		/// new Condition objects and empty leg collections.
		/// </summary>
		public override Leg DeepCopy(Stage s) {
			Leg thisLeg = base.DeepCopy(s);

			ArrayList nextRefs2 = null;
			if (nextRefs != null) {
				nextRefs2 = new ArrayList();
				foreach (string nextRef in nextRefs)
					nextRefs2.Add(String.Copy(nextRef));
			}

			ArrayList prevRefs2 = null;
			if (prevRefs != null) {
				prevRefs2 = new ArrayList();
				foreach(string prevRef in prevRefs)
					prevRefs2.Add(String.Copy(prevRef));
			}

			IntersectionLeg newLeg = 
				new IntersectionLeg(thisLeg.stage, thisLeg.id, thisLeg.destination,
									thisLeg.nextid, thisLeg.previd, thisLeg.emergency,

									(nextCond!=null) ? String.Copy(nextCond.CondId) : null, nextRefs2,
									(prevCond!=null) ? String.Copy(prevCond.CondId) : null, prevRefs2);
			return newLeg;
		}

		/// <summary>
		/// A "next" value is applied only when it is one of the listed ids, and it is then resolved
		/// through nextList. Any other id is ignored without an error. All other fields are handled
		/// by the base class.
		/// </summary>
		public override void SetField(string field, object value) {
			string legId;
			switch (field) {
			case "next":
				legId = (value as string);
				if(nextRefs.IndexOf(legId)>=0) {
					log.InfoFormat("intersectionleg: next set to {0}", legId);
					next = nextList[legId];
				}
				break;
			default:
				base.SetField(field, value);
				break;
			}
		}

		/// <summary>
		/// Only the next-side condition is checked; prevCond never makes this method return true.
		/// </summary>
		public override bool DependsOnCondition(string id) {
			log.Debug(String.Format("Checking dependence of leg {0} on condition {1}", this.id,id));
			log.Debug(String.Format("nextCond field of leg {0} is {1} null", this.id, nextCond==null ? "": "not"));
			bool retval = false;
			if (nextCond != null)
				retval = (nextCond.CondId == id);

			return retval;
		}

		/// <summary>
		/// Returns false once next is set. Without a condition, a single candidate in nextList
		/// becomes next, two or more throw, and an empty list leaves next null. With a condition,
		/// the method returns true until that condition has a result.
		/// </summary>
		public override bool AwaitsConditionResult() {
			if(next!=null)
				return false;
			else if (nextCond == null) {
				if (nextList.Count == 1)
					next = nextList[0];
				else if (nextList.Count>1) {
					string msg = String.Format("More than one possible next with no condition at leg {0}", id);
					throw new Exception(msg);
				}
				return false;
			} else
				return !nextCond.HasResult();
		}

		// XML serialisation methods

		protected override string XsiType {
			get { return "fp:IntersectionLeg"; }
		}

		/// <summary>
		/// Ids are written space-separated, e.g. ["L2", "L3"] becomes "L2 L3". A condition element
		/// is written only inside its side's block, so nothing is written for a side with no ids.
		/// </summary>
		public override XmlElement AppendXml(XmlElement legsElement) {
			XmlElement legElement = base.AppendXml(legsElement);
			
			if (nextRefs != null && nextRefs.Count>0) {
				String str = "";

				for (int i=0; i<nextRefs.Count; i++) {
					str += nextRefs[i].ToString();
					if (i < nextRefs.Count-1)
						str += " ";
				}
				XmlHelper.AddElement(legElement, "nextList", str);
				if (NextCond != null)
					XmlHelper.AddElement(legElement, "nextCond", NextCond.CondId);
			}

			if (prevRefs != null && prevRefs.Count>0) {
				String str = "";

				for(int i=0; i<prevRefs.Count; i++) {
					str += prevRefs[i].ToString();
					if (i < prevRefs.Count-1)
						str += " ";
				}
				XmlHelper.AddElement(legElement, "prevList", str);
				if (PrevCond != null)
					XmlHelper.AddElement(legElement, "prevCond", PrevCond.CondId);
			}

			return legElement;
		}		
	}
}
#pragma warning restore 169, 649
