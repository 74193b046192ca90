/*
 * Extends a Dictionary so that each add, remove and indexer set made through it writes a debug log
 * line tagged with Name.
 */
using System.Collections.Generic;
using log4net;

namespace Marea
{
	public class ObservableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
	{
		protected string name;
		private static readonly ILog log = LogManager.GetLogger("Marea.Utils.ObservableDictionary");
		
		public string Name
		{
			get { return name; }
			set { name = value; }
		}
		
		/// <summary>
		/// These members hide the base members rather than override them, so calls made through a
		/// Dictionary or interface reference skip the logging.
		/// </summary>
		public void Add(TKey k, TValue v)
		{
			log.DebugFormat("<{2}> Added [{0}] => [{1}]", k, v, name);
			base.Add(k, v);
		}
		
		public bool Remove(TKey k)
		{
			log.DebugFormat("<{1}> Removed [{0}]", k, name);
			return base.Remove(k);
		}

		public TValue this[TKey k]
		{
			get
			{
				return base[k];
			}
			
			set
			{
				log.DebugFormat("<{2}> Set [{0}] => [{1}]", k, value, name);
				base[k] = value;
			}
		}
	}
}
