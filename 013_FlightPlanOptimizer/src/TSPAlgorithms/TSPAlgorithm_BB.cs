using System;
using System.ComponentModel;

using Tsp;
using Tsp.BB;


namespace FlightPlan.Optimizer.TSPAlgorithms
{
	/// <summary>
	/// Algorithm based on a Branch And Bound mechanism that solves the TSP graph.
	/// </summary>
	public class TSPAlgorithm_BB : TSPAlgorithm
	{
        public TSPAlgorithm_BB()
        {
            // 0 means every edge is considered for each node.
            Knn = 0;
        }

        /// <summary>
        /// Name of the algorithm.
        /// </summary>
		public override string Name
		{
			get { return "Branch And Bound"; }
		}
		
		/// <summary>
		/// Description of the algorithm.
		/// </summary>
		public override string Description
		{
			get { return "Branch and Bound.\n" + 
				            "Provides an optimal solution but expends too many time with more than 30 nodes. " +
				            "In such case, use the GA algorithm.";
			}
		}

		/// <summary>
		/// Type of the algorithm.
		/// </summary>
		public override TSPAlgorithmType Type
		{
			get { return TSPAlgorithmType.TypeBB; }
		}

        /// <summary>
        /// If different from 0, take the Knn closest edges for each node.
        /// </summary>
        [DisplayName("NbKClosestEdgesToTake")]
        [DefaultValue(0)]
        [Category("Options")]
        [Description("Number of closest edges to take for each node.\n" + "0 means all the edges.")]
        public int Knn { 
            get;
            set;
        }

        /// <summary>
        /// Return an array of sorted waypoints. The waypoint are sorted using a Branch and Bound
        /// algorithm.
        /// </summary>
        /// <param name="points">A non empty array of points (must be visited). Each point must be unique.
        ///  If some appear two times, the methof will not cover it.</param>
        /// <returns>And non empty list of legs sorted.</returns>
        /// <exception cref="Exception">
        /// If no solution exists for the supplied points and parameters.
        /// </exception>
        public override Leg[] GetSortedPath(Waypoint[] points)
        {
            OnStarts(new EventArgs());

            int count = points.Length;
            Graph graph = CreateGraph(points);

            // Create the Branch and bound tsp
            BranchAndBound bab = CreateBaB(graph.nbNodes);
            bab.Run(graph);

            // Return the path
            Waypoint[] sortedPoints = new Waypoint[count + 1];
            // State.BestSolution is shared state set by the last Run; null means no tour was
            // found.
            if (State.BestSolution == null) 
                throw new Exception("It doesn't exist possible solution with the supplied points and parameters.");

            // The path lists each node once, so with n points positions 0 to n-1 are filled here.
            for (int i = 0; i < State.BestSolution.path.Length; ++i)
            {
                // Tsp.Graph start with 1 first element, FLightPlanOptimizer starts at 0.
                int index = State.BestSolution.path[i] - 1;
                sortedPoints[i] = points[index];
            }

            // Close the loop with the first element.
            sortedPoints[count] = sortedPoints[0];
            
            LastResult = CreateAndAddPoints(sortedPoints);
            LastResultPath = State.BestSolution.path;
            OnEnds(new EventArgs());
            return LastResult;
        }
        private BranchAndBound CreateBaB(int nbNodes)
        {
            BranchAndBound bab = new BranchAndBound(false);
            bab.branchingMethod = BranchAndBound.BranchingMethod.State2;
            bab.nbKClosestEdgesToTake = this.Knn;
            // The polynomial initial solution is used only for fewer than 16 nodes.
            bab.usePolynomialInitialization = nbNodes < 16;
            return bab;
        }

	}
}
