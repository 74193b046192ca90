using System;

namespace Tsp.GA
{
    /// <summary>
    /// The genetic algorithm: each generation takes a random group of tours, breeds the two best
    /// of the group and puts their children in place of the two worst.
    /// </summary>
    public class TspGA
    {
        public delegate void NewBestTourEventHandler(object sender, TspGAEventArgs e);

        /// <summary>
        /// Raised on each new best tour, and once more with Complete set when the run ends.
        /// </summary>
        public event NewBestTourEventHandler NewBestTourFound;

        private Random rand;
        private Cities cityList;
        private Population population;

        /// <summary>
        /// Runs the algorithm.
        /// </summary>
        /// <param name="populationSize">Number of tours in the population.</param>
        /// <param name="maxGenerations">Number of generations to run.</param>
        /// <param name="groupSize">Number of tours compared in each generation.</param>
        /// <param name="mutation">Odds (in percent) that a child is mutated.</param>
        /// <param name="seed">Seed of the random number generator.</param>
        /// <param name="chanceToUseCloseCity">Odds (in percent) of picking a close city in the initial population.</param>
        /// <param name="cityList">The cities to visit.</param>
        public void Begin(int populationSize, int maxGenerations, int groupSize, int mutation, int seed, int chanceToUseCloseCity, Cities cityList)
        {
            rand = new Random(seed);
            this.cityList = cityList;

            population = new Population();
            population.CreateRandomPopulation(populationSize, cityList, rand, chanceToUseCloseCity);
            RaiseNewBest(0, false);

            int[] group = new int[groupSize];
            for (int generation = 1; generation <= maxGenerations; generation++)
            {
                PickGroup(group);
                // Sort the group by fitness, best first.
                Array.Sort(group, (a, b) => population[a].Fitness.CompareTo(population[b].Fitness));

                Tour child1 = Crossover(population[group[0]], population[group[1]], mutation);
                Tour child2 = Crossover(population[group[1]], population[group[0]], mutation);
                population[group[groupSize - 1]] = child1;
                population[group[groupSize - 2]] = child2;

                Tour best = child1.Fitness <= child2.Fitness ? child1 : child2;
                if (best.Fitness < population.BestTour.Fitness)
                {
                    population.BestTour = best;
                    RaiseNewBest(generation, false);
                }
            }
            RaiseNewBest(maxGenerations, true);
        }

        private void RaiseNewBest(int generation, bool complete)
        {
            if (NewBestTourFound != null)
                NewBestTourFound(this, new TspGAEventArgs(cityList, population.BestTour, generation, complete));
        }

        /// <summary>
        /// Fills group with distinct random indexes of the population.
        /// </summary>
        private void PickGroup(int[] group)
        {
            for (int i = 0; i < group.Length; i++)
            {
                int candidate;
                bool taken;
                do
                {
                    candidate = rand.Next(population.Count);
                    taken = false;
                    for (int j = 0; j < i; j++) taken |= group[j] == candidate;
                } while (taken);
                group[i] = candidate;
            }
        }

        /// <summary>
        /// Builds a child that follows the links of both parents where it can: from each city it
        /// goes to the next city of one parent or the other, else to a close city, else to any
        /// city not yet visited. The child may then have a section of its route reversed.
        /// </summary>
        private Tour Crossover(Tour parent1, Tour parent2, int mutation)
        {
            int n = cityList.Count;
            int[] order = new int[n];
            bool[] visited = new bool[n];
            int city = rand.Next(n);
            order[0] = city;
            visited[city] = true;
            for (int i = 1; i < n; i++)
            {
                Tour first = rand.Next(2) == 0 ? parent1 : parent2;
                Tour second = first == parent1 ? parent2 : parent1;
                int next = first[city].Connection2;
                if (visited[next]) next = second[city].Connection2;
                if (visited[next]) next = ClosestUnvisited(city, visited);
                order[i] = next;
                visited[next] = true;
                city = next;
            }

            if (rand.Next(100) < mutation)
            {
                int a = rand.Next(n), b = rand.Next(n);
                Array.Reverse(order, Math.Min(a, b), Math.Abs(a - b) + 1);
            }

            Tour child = Tour.FromOrder(order);
            child.DetermineFitness(cityList);
            return child;
        }

        private int ClosestUnvisited(int city, bool[] visited)
        {
            foreach (int close in cityList[city].CloseCities)
            {
                if (!visited[close]) return close;
            }
            int start = rand.Next(visited.Length);
            for (int i = 0; i < visited.Length; i++)
            {
                int candidate = (start + i) % visited.Length;
                if (!visited[candidate]) return candidate;
            }
            return -1;
        }
    }
}
