namespace Tsp.GA
{
	/// <summary>
	/// A Link is a straight line from one city to another city.
	/// </summary>
	public class Link
	{
		/// <summary>
		/// Population sets Connection1 to the previous city and Connection2 to the next; in a
		/// city's Links, Connection2 is the other end.
		/// </summary>
		private int connection1;
		private int connection2;
		private double weight = 0;

		/// <summary>
		/// The index of one city on the link.
		/// </summary>
		public int Connection1 
		{
			get { return connection1; }
			set { connection1 = value; }
		}

		/// <summary>
		/// The index of the other city on the link.
		/// </summary>
		public int Connection2
		{
			get { return connection2; }
			set { connection2 = value; }
		}

		/// <summary>
		/// The cost of using this link.
		/// </summary>
		public double Weight
		{
			get { return weight; }
			set { weight = value; }
		}
	}
}
