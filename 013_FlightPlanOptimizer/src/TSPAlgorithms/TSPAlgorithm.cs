using System;
using System.Threading;
using System.ComponentModel;


namespace FlightPlan.Optimizer.TSPAlgorithms
{
	/// <summary>
	/// Base class to build any TSP algorithm.
	/// </summary>
	public abstract class TSPAlgorithm : ITSPAlgorithm
	{
		/// <summary>
		/// Name of the algorithm.
		/// </summary>
		[Browsable(false)]
		public abstract String Name { get; }
		
		/// <summary>
		/// Description of the algorithm.
		/// </summary>
		[Browsable(false)]
		public abstract String Description { get; }

		/// <summary>
		/// Type of the algorithm.
		/// </summary>
		[Browsable(false)]
		public abstract TSPAlgorithmType Type { get; }

		public abstract Leg[] GetSortedPath(Waypoint[] points);

		/// <summary>
		/// Create an instance of a TSP algorithm given its type. 
		/// </summary>
		/// <param name="type">The type of the algorithm to create.</param>
		/// <returns>The created instance of the TSP algorithm.</returns>
		public static ITSPAlgorithm GetTSPAlgorithm (TSPAlgorithmType type)
		{
			// Only the branch-and-bound and genetic solvers exist; any other type value throws.
			switch (type)
			{
			case TSPAlgorithmType.TypeBB:
				return new TSPAlgorithm_BB();
			case TSPAlgorithmType.TypeGA:
				return new TSPAlgorithm_GA();
			default:
                throw new ArgumentException("The type doesn't exist or isn't implemented.");
			}
		}

		#region Events
		
		/// <summary>
		/// Is raised when the algorithm begins.
		/// </summary>
		public event EventHandler Starts = null;

		/// <summary>
		/// Is raised when the algorithm finishes.
		/// </summary>
		public event EventHandler Ends = null;

		/// <summary>
		/// Is raised when no solution is found.
		/// </summary>
		public event EventHandler NotSolutionFound = null;

		#endregion
		
		#region Properties

		/// <summary>
		/// Contain the last result. 
		/// </summary>
		[Browsable(false)]
		public Leg[] LastResult { get; protected set; }
		
		/// <summary>
		/// Contain the last result with a Tsp.Graph representation.
		/// </summary>
		[Browsable(false)]
		public Int32[] LastResultPath { get; protected set; }

        /// <summary>
		/// Expose a reference to the running thread that's actually running the alg.
		/// This is acutally the thread that's running GetSortedPath so the property is read-only.
		/// </summary>
		[Browsable(false)]
		public Thread RunningThread { get; private set; }

		/// <summary>
		/// Expose the error message if any in case GetSortedPath throws an exception.
		/// </summary>
		[Browsable(false)]
		public String ErrorMessage { get; protected set; }
		
		#endregion
		
		/// <summary>
		/// Run GetSortedPath in a new thread.
		/// </summary>
		public void GetSortedPathInNewThread(Waypoint[] points)
		{
		    // The thread keeps a reference in RunningThread; a new call replaces it without
		    // waiting for the previous one.
		    RunningThread = new Thread(new ParameterizedThreadStart(this.ThreadStartPoint));
		    RunningThread.Start(points);
		}

		/// <summary>
		/// This method is the start point of the thread. It must be of type ParameterizedThreadStart.
		/// </summary>
		private void ThreadStartPoint(Object o)
		{
		    // Exceptions from the solver are caught here, so failures surface only through
		    // ErrorMessage and NotSolutionFound.
		    try
		    {
		        GetSortedPath((Waypoint[]) o);
		    }
		    catch (Exception e)
		    {
		        ErrorMessage = e.Message;
		        OnNotSolutionFound(new EventArgs());
		    }
		}


        public override string ToString()
        {
            return Name;
        }

		#region Protected Methods
		      
        /// <summary>
        /// Create a graph with the points supplied.
        /// This is done using the Tsp.Graph provided.
        /// The Tsp.Graph class represent an Adjacent Matrix that compute the Euclidean distance.
        /// </summary>
        protected Tsp.Graph CreateGraph(Waypoint[] points) 
        {		
		    int count = points.Length;

		    // Create the nodes of the graph
		    Tsp.Graph graph = new Tsp.Graph();
		    // Nodes are numbered 1 to count as the graph expects; a node 0 is also added and never
		    // linked.
		    for (int i = 0; i <= count; i++)
		        graph.AddNode(i, count);

		    // Since the points are GPS coords we produce an adjacent matrix using
		    // euclidean distance.
		    graph.nbNodes = count;
		    for (int i = 0; i < count; i++)
		    {
		        Waypoint p1 = points[i];
		        // Only pairs i<j are linked, once per pair, so distances are taken as symmetric.
		        for (int j = i + 1; j < count; j++)
		        {
                    Waypoint p2 = points[j];
                    double distance = p1.Distance(p2);
                    // Distances are truncated to whole units, so 12.9 becomes 12 and close
                    // candidates can tie.
                    Int32 trunc = (Int32)distance;
                    graph.AddLink(i + 1, j + 1, trunc);
		        }
		    }
            
            graph.ResetAdyM();
            return graph;
		}

	    /// <summary>
	    /// This method creates Leg objects inside the FlightPlan context.
	    /// This method must be used to create legs so the stage property of each leg is correctly set.
	    /// </summary>
		protected Leg[] CreateAndAddPoints(Waypoint[] points)
		{
		    // Create legs linked to the stage.
		    Leg[] legs = CreateLegs(points.Length);

		    // Add the points.
		    AddToLegs(legs, points);

		    return legs;
		}

		/// <summary>
		/// Called when the algorithm starts. This method is invoked by the algorithm itself.
		/// </summary>
		protected virtual void OnStarts(EventArgs e)
		{
		    if (Starts != null) Starts(this, e);
		}
		/// <summary>
		/// called when the algorithm ends. This method is invoked by the algorithm itself.
		/// </summary>
		protected virtual void OnEnds(EventArgs e)
		{
		    if (Ends != null) Ends(this, e);
		}
		/// <summary>
		/// Called when the solution is not found. This method is invoked by the algorithm itself.
		/// </summary>
		protected virtual void OnNotSolutionFound(EventArgs e)
		{
		    if (NotSolutionFound != null) NotSolutionFound(this, e);
		}

		#endregion

		#region Private methods

        private Leg[] CreateLegs(int count)
        {
            // A plan needs a departure leg, at least one route leg and an arrival leg.
            if (count < 3) throw new ArgumentException("Can't create less than 3 legs");

            Leg[] legs = new Leg[count];

            // Begin on the first IFLeg
            legs[0] = new IFLeg(null, "depart", null, null, null, null);

            // Add points between
            for (int i = 1; i < count - 1; i++)
            {
                // Set ids
                String id = String.Format("tf{0}", i);
                // Middle legs get ids tf1 to tfN, and each one except the last names the next;
                // with 5 legs that gives tf1->tf2->tf3.
                String idNext = String.Format("tf{0}", i + 1);

                // Create and add
                if (i == count - 2) legs[i] = new TFLeg(null, id, null, null, null, null);
                else legs[i] = new TFLeg(null, id, null, idNext, null, null);
            }

            // Create the last one
            legs[count - 1] = new TFLeg(null, "arrive", null, null, null, null);

            return legs;
        }

        private void AddToLegs(Leg[] legs, Waypoint[] points)
        {
            // points must hold at least as many entries as legs, and the leg at index i flies to
            // points[i].
            for (int i = 0; i < legs.Length; i++) legs[i].Destination = points[i];
        }

		#endregion
	}
}
