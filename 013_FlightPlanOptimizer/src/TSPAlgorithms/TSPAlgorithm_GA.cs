/*
 * Wraps the external genetic TSP runner as a TSPAlgorithm. GetSortedPath builds a graph from the
 * waypoints and runs the GA with the configured generation limit. It then maps the resulting node
 * path back to waypoints, repeats the first waypoint to close the loop, and turns the sequence
 * into legs stored as the last result.
 */
using System;
using System.ComponentModel;
using Tsp;
using Tsp.BB;
using Tsp.GA;

namespace FlightPlan.Optimizer.TSPAlgorithms
{
    public class TSPAlgorithm_GA : TSPAlgorithm
    {
        private int _maxGenerations;

        /// <summary>
        /// Matches the DefaultValue attribute, so a property grid shows the starting value as
        /// unchanged.
        /// </summary>
        public TSPAlgorithm_GA()
        {
            MaxGenerations = 300000;
        }

        override public string Name
		{
            get { return "Genetic Algorithm"; }
        }

        override public string Description
		{
			get { return "Genetic Algorithm.\nNot always gives the optimal solution, but provides one near the best. Usefull when exists more than 30 nodes."; }
        }

        override public TSPAlgorithmType Type
        {
            get { return TSPAlgorithmType.TypeGA; }
        }

        [DisplayName("MaxGenerations")]
        [Description("Number of generations that the algorithm will run.")]
        [DefaultValue(300000)]
        [Category("Options")]
        public int MaxGenerations
        {
            get { return _maxGenerations; }
            set { _maxGenerations = value; }
        }

        override public Leg[] GetSortedPath(Waypoint[] points)
        {
            OnStarts(new EventArgs());
            int numNodes = points.Length;
            Graph g = CreateGraph(points);

            State result = Run(g);
            Waypoint[] solution = new Waypoint[numNodes + 1];
			// Path entries are 1-based node numbers. For path {2,1,3}, solution becomes points[1],
			// points[0], points[2], then points[1] again to close the tour.
			for (int i = 0; i < result.path.Length; i++)
			{
				int j = result.path[i] - 1;
				solution[i] = points[j];
            }
			solution[numNodes] = solution[0];	// Last node is the first one

            LastResult = CreateAndAddPoints(solution);
            LastResultPath = result.path;
            // If Run throws, Starts has already fired but Ends is never raised.
            OnEnds(new EventArgs());
            return LastResult;
        }

        private State Run(Graph g)
        {
            // State keeps the graph and node count in static fields, so they are set here before
            // the GA runs and before its result is converted with ToState.
            State.TheGraph = g;
            State.N = g.nbNodes;

            var runner = new TspGARunner();
            runner.maxGenerations = this.MaxGenerations;
            runner.BeginTsp(g.AsTspGaCities());

            if(runner.lastResult == null)
                throw new Exception("It doesn't exist possible solution with the supplied points and parameters.");
            var res = runner.lastResult.ToState();
            return res;
        }
    }
}
