using System.Collections.Generic;

namespace Tsp.GA
{
    /// <summary>
    /// A closed tour: entry i is the Link of city i, with Connection1 the previous city and
    /// Connection2 the next one (0-based indexes).
    /// </summary>
    public class Tour : List<Link>
    {
        private double fitness;

        /// <summary>
        /// Creates a tour of n unconnected cities (both connections -1).
        /// </summary>
        public Tour(int n) : base(n)
        {
            for (int i = 0; i < n; i++)
            {
                Add(new Link() { Connection1 = -1, Connection2 = -1 });
            }
        }

        /// <summary>
        /// The total length of the tour; lower is better.
        /// </summary>
        public double Fitness
        {
            get { return fitness; }
            set { fitness = value; }
        }

        /// <summary>
        /// Sums the weight of the link from each city to its next city.
        /// </summary>
        public void DetermineFitness(Cities cities)
        {
            fitness = 0;
            for (int i = 0; i < Count; i++)
            {
                fitness += cities[i].Links[this[i].Connection2].Weight;
            }
        }

        /// <summary>
        /// The cities in visiting order, starting at city 0.
        /// </summary>
        public int[] GetOrder()
        {
            int[] order = new int[Count];
            int city = 0;
            for (int i = 0; i < Count; i++)
            {
                order[i] = city;
                city = this[city].Connection2;
            }
            return order;
        }

        /// <summary>
        /// Builds the tour that visits the cities in the given order and returns to the first.
        /// </summary>
        public static Tour FromOrder(int[] order)
        {
            Tour tour = new Tour(order.Length);
            for (int i = 0; i < order.Length; i++)
            {
                int next = order[(i + 1) % order.Length];
                tour[order[i]].Connection2 = next;
                tour[next].Connection1 = order[i];
            }
            return tour;
        }
    }
}
