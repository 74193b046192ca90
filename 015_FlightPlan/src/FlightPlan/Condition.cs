/*
 * A named condition whose integer result starts unset. HasResult reports whether SetResult has
 * been called, and GetResult throws InvalidOperationException until then.
 */
namespace FlightPlan
{
	/// <summary>
	/// Summary description for Condition.
	/// </summary>
	public class Condition
	{
						
		private string id;
		private int? result;
		
		public Condition(string id)
		{			
			this.id = id;
			this.result = null;			
		}		

		public string CondId
		{
			get { return id; }
		}
		
		public void SetResult(int r)
		{
			this.result = r;
		}
		
		public int GetResult()
		{
			return (int)result;
		}
		
		public bool HasResult()
		{
			return (result != null);
		}				
	}
}
