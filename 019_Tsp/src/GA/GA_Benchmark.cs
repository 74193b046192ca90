/*
 * Benchmarks the GA over every file in a folder, in sorted name order. Each graph is solved eight
 * times with generation limits from 300,000 to 1,000,000 in steps of 100,000. Each run appends a
 * tab-separated row to the results file with the file name, node count, seconds, population size,
 * generation limit and best tour value. The header row is written only when the results file does
 * not exist yet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Tsp.GA
{
    public class GA_Benchmark
    {
        public string folderName;
        public string resultsFilename;

        public GA_Benchmark(string folderName, string resultsFilename)
        {
            this.folderName = folderName;
            this.resultsFilename = resultsFilename;
        }

        public void Run()
        {
            List<string> list = new List<string>(Directory.GetFiles(folderName));
            list.Sort();
            foreach (string filename in list)
            {
                Run(filename);
            }
        }

        /// <summary>
        /// Each run reloads the file and resets the same static State fields that
        /// BranchAndBound.Run resets, so no run starts from data left by the previous one.
        /// </summary>
        private void Run(string filename)
        {
            for (int tsp_id = 1; tsp_id <= 8; tsp_id++)
            {
                TspGARunner tsp = GetTSP(tsp_id);
                
                Graph g = new Graph();
                g.Load(filename);
                
                Tsp.BB.State.TheGraph = g;
                Tsp.BB.State.N = g.nbNodes;
                Tsp.BB.State.NbPruned = 0;
                Tsp.BB.State.BestSolution = null;
                Tsp.BB.State.BestValue = Int32.MaxValue;
                
                Cities C = g.AsTspGaCities();

                DateTime startTime = DateTime.Now;
                tsp.BeginTsp(C);
                DateTime endTime = DateTime.Now;

                // The timing covers only BeginTsp, not loading the graph or converting the result.
                double totalSeconds = (endTime - startTime).TotalSeconds;
                
                int bestValue = tsp.lastResult.ToState().value;

                AppendResult(tsp, g.nbNodes, totalSeconds, bestValue, filename);

                // Forces a collection so the previous run's memory is reclaimed before the next
                // run is timed.
                GC.Collect();
            }
        }

        private void AppendResult(TspGARunner tsp, int nbNodes, double totalSeconds, int bestValue, string graphFileName)
        {
            string header;

            // The header is written only when the file is missing, so later calls and later
            // benchmarks keep appending rows under it.
            if (!File.Exists(resultsFilename))
            {
                header = "File\tN\tSeconds\tPopSize\tNbGenerations\tBestValue\n";
                File.WriteAllText(resultsFilename, header, Encoding.Default);
            }

            string restult = String.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\n", 
                graphFileName, nbNodes, totalSeconds, tsp.populationSize,  tsp.maxGenerations, bestValue);
            File.AppendAllText(resultsFilename, restult, Encoding.Default);
        }

        /// <summary>
        /// Ids outside 1 to 8 leave the runner's default generation limit. The seed comes from the
        /// clock, so repeated benchmarks draw different runs.
        /// </summary>
        private TspGARunner GetTSP(int id)
        {
            TspGARunner tsp = new TspGARunner();
            if (id == 1) tsp.maxGenerations = 300000;
            else if (id == 2) tsp.maxGenerations = 400000;
            else if (id == 3) tsp.maxGenerations = 500000;
            else if (id == 4) tsp.maxGenerations = 600000;
            else if (id == 5) tsp.maxGenerations = 700000;
            else if (id == 6) tsp.maxGenerations = 800000;
            else if (id == 7) tsp.maxGenerations = 900000;
            else if (id == 8) tsp.maxGenerations = 1000000;

            tsp.seed = Math.Abs((int)DateTime.Now.Ticks);

            return tsp;
        }
    }
}
