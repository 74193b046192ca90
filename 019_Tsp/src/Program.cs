/*
 * Builds a branch-and-bound benchmark and a genetic-algorithm benchmark over ./testset/ with
 * separate result files, then runs them in that order.
 */
using Tsp.BB; using Tsp.GA;

namespace Tsp{
    class Program{
        public static void Benchmark(){
            BB_Benchmark bb = new BB_Benchmark("./testset/", "./bb_results.txt");
            GA_Benchmark ga = new GA_Benchmark("./testset/", "./ga_results.txt");
            bb.Run();
            ga.Run();
        }

        public static void Main (string[] args){
            Benchmark();
        }
    }
}
