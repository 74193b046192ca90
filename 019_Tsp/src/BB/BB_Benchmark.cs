/*
 * Benchmarks the branch-and-bound TSP solver on every file in a folder. Each file is run under
 * twelve configurations from GetBB, and each run appends one tab-separated row to the results
 * file. A row mixes counters from the BranchAndBound instance with static State values, so it must
 * be written before the next configuration runs. The header is written only when the file is
 * missing, so later benchmarks append to the same table.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace Tsp.BB
{	
	public class BB_Benchmark
	{
		public string folderName;
		public string resultsFilename;

		public BB_Benchmark(string folderName, string resultsFilename)
		{
			this.folderName = folderName;
			this.resultsFilename = resultsFilename;
		}

		public void Run()
		{
			List<string> graphFilenames = new List<string>(Directory.GetFiles(folderName));
			// Sorting with the default string comparer fixes the order of runs and result rows,
			// whatever order the file system returns.
			graphFilenames.Sort();
			foreach (var graphFilename in graphFilenames)
			{
				this.Run(graphFilename);
			}
		}

		private void Run (string filename)
		{		
            // Ids 1 to 12 map one-to-one onto the configurations in GetBB.
            for (var i=1; i<=12; i++)
            {
                BranchAndBound bb = GetBB(i);
                bb.Run(filename);
                AppendResult(bb, filename);
                // Forces a full collection between runs so memory left by the previous solver is
                // reclaimed before the next starts.
                GC.Collect();
            }
		}
		private void AppendResult (BranchAndBound bb, string graphFileName)
		{
			if (!File.Exists(resultsFilename))
			{
				// The eleven column names line up with placeholders {0} to {10} below, so a new
				// column needs both changed.
				string header = "File\tInitType\tBranchMethod\tkClosestEdges\tN\tSeconds\tBestValue\tNbIterations\tStates_Inserted\tStates_Pruned\tMax_ASL_Length\n";
				File.WriteAllText(resultsFilename, header, Encoding.Default);			
			}

			string text = 	"{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\n";			

            string txtResult = String.Format(text, graphFileName, bb.InitializationTypeToStr(), bb.BranchingMethodToString(), bb.nbKClosestEdgesToTake, State.N, bb.Interval.TotalSeconds, State.BestValue, bb.iter, bb.num_inserted, State.NbPruned, bb.max_asl);
			
            File.AppendAllText(resultsFilename, txtResult, Encoding.Default);
		}
        private BranchAndBound GetBB(int id)
        {
            BranchAndBound bb = new BranchAndBound(false);
            // The ids form a grid: 1-6 use polynomial initialization and 7-12 do not, each half
            // uses State1 for its first three ids and State2 for the last three, and the edge
            // limit cycles 0, 10, 5. For example, id 11 gives no polynomial initialization, State2
            // and 10 closest edges. Any other id returns the solver with its constructor defaults.
            if (id == 1) { bb.usePolynomialInitialization = true; bb.branchingMethod = BranchAndBound.BranchingMethod.State1; bb.nbKClosestEdgesToTake = 0; }
            else if (id == 2) { bb.usePolynomialInitialization = true; bb.branchingMethod = BranchAndBound.BranchingMethod.State1; bb.nbKClosestEdgesToTake = 10; }
            else if (id == 3) { bb.usePolynomialInitialization = true; bb.branchingMethod = BranchAndBound.BranchingMethod.State1; bb.nbKClosestEdgesToTake = 5; }
            else if (id == 4) { bb.usePolynomialInitialization = true; bb.branchingMethod = BranchAndBound.BranchingMethod.State2; bb.nbKClosestEdgesToTake = 0; }
            else if (id == 5) { bb.usePolynomialInitialization = true; bb.branchingMethod = BranchAndBound.BranchingMethod.State2; bb.nbKClosestEdgesToTake = 10; }
            else if (id == 6) { bb.usePolynomialInitialization = true; bb.branchingMethod = BranchAndBound.BranchingMethod.State2; bb.nbKClosestEdgesToTake = 5; }
            else if (id == 7) { bb.usePolynomialInitialization = false; bb.branchingMethod = BranchAndBound.BranchingMethod.State1; bb.nbKClosestEdgesToTake = 0; }
            else if (id == 8) { bb.usePolynomialInitialization = false; bb.branchingMethod = BranchAndBound.BranchingMethod.State1; bb.nbKClosestEdgesToTake = 10; }
            else if (id == 9) { bb.usePolynomialInitialization = false; bb.branchingMethod = BranchAndBound.BranchingMethod.State1; bb.nbKClosestEdgesToTake = 5; }
            else if (id == 10) { bb.usePolynomialInitialization = false; bb.branchingMethod = BranchAndBound.BranchingMethod.State2; bb.nbKClosestEdgesToTake = 0; }
            else if (id == 11) { bb.usePolynomialInitialization = false; bb.branchingMethod = BranchAndBound.BranchingMethod.State2; bb.nbKClosestEdgesToTake = 10; }
            else if (id == 12) { bb.usePolynomialInitialization = false; bb.branchingMethod = BranchAndBound.BranchingMethod.State2; bb.nbKClosestEdgesToTake = 5; }
            return bb;
        }
	}
}
