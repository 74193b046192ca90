/*
 * IterativeLeg is a loop leg with no destination of its own. It holds the ids of its body legs and
 * of its first and last legs, an upper bound, and an optional condition. The constructor stores
 * only ids: first, last and the body LegsCollection start empty or null and must be filled with
 * Leg objects elsewhere. DeepCopy and AppendXml work from these ids, so they do not need the
 * resolved legs.
 */
using System;
#pragma warning disable 169, 649
namespace FlightPlan
{
	using System.Xml;
	using System.Collections;

	public class IterativeLeg : Leg {
		public Leg first;
		public Leg last;
		public int upperBound;
		public LegsCollection body;
		public Condition cond;
		public string firstId, lastId;
		public ArrayList bodyRefs;		// it stores all possible values for body

		public IterativeLeg(Stage stg, string id,
			string nextid, string previd, ContingencyList emergency, ArrayList body, int upperBound,
			string condid, string first, string last) : base(stg, id, null, nextid, previd, emergency) {
			this.first = null;
			this.last = null;
			firstId = first;
			lastId = last;
			this.upperBound = upperBound;
			if(condid!=null)
				cond = new Condition(condid);
			this.body = new LegsCollection();
			bodyRefs = new ArrayList();
			
			// body must not be null, because the foreach reads it directly. Its strings are copied
			// into bodyRefs.
			foreach (string bodyRef in body)
				bodyRefs.Add(bodyRef);
		}

		/// <summary>
		/// Rebuilds the leg from copied ids, so the copy has its own Condition and its own empty
		/// body collection.
		/// </summary>
		public override Leg DeepCopy(Stage s) {
			Leg thisLeg = base.DeepCopy(s);
			ArrayList bodyRefs2 = new ArrayList();
			foreach(string bodyRef in bodyRefs)
				bodyRefs2.Add(String.Copy(bodyRef));
			
			IterativeLeg newLeg = new IterativeLeg(thisLeg.stage, thisLeg.id, thisLeg.nextid, thisLeg.previd,
			    thisLeg.emergency, bodyRefs2, upperBound,
				cond!=null ? String.Copy(cond.CondId) : null,
				String.Copy(firstId),
				String.Copy(lastId)
				);
			return newLeg;
		}

		/// <summary>
		/// True only when a condition exists and its id equals id.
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
			get { return "fp:IterativeLeg"; }
		}
		/// <summary>
		/// Writes the body ids space-separated, so an empty body produces an empty element. Then it
		/// writes upperBound, the first and last ids, and cond when present.
		/// </summary>
		public override XmlElement AppendXml(XmlElement legsElement) {
			XmlElement legElement = base.AppendXml(legsElement);

			String str = "";
			for (int i=0; i<bodyRefs.Count; i++) {
				str += bodyRefs[i].ToString();
				if (i < bodyRefs.Count-1)
					str += " ";
			}
			XmlHelper.AddElement(legElement, "body", str);
			XmlHelper.AddElement(legElement, "upperBound", upperBound.ToString());
			XmlHelper.AddElement(legElement, "first", firstId);
			XmlHelper.AddElement(legElement, "last", lastId);
			if (cond != null)
				XmlHelper.AddElement(legElement, "cond", cond.CondId);

			return legElement;
		}
	}
}
#pragma warning restore 169, 649
