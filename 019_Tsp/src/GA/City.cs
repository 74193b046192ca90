using System.Collections.Generic;

namespace Tsp.GA
{
    /// <summary>A City contains a list of links to other cities.</summary>
    public class City
    {
        private int id;
        /// <summary>
        /// Create a city with an id.
        /// </summary>
        /// <param name="id">The city id.</param>
        public City(int id)
        {
            this.id = id;
        }

        /// <summary>
        /// Create a city without an id.
        /// </summary>
        public City()
            : this(-1)
        {
        }

        /// <summary>
        /// The ID of the city.
        /// </summary>
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        private List<Link> links = new List<Link>();
        
        private List<int> closeCities = new List<int>();

        public List<Link> Links
        {
            get { return links; }
            set { links = value; }
        }

        /// <summary>
        /// A list of the indexes of the close cities.
        /// </summary>
        public List<int> CloseCities
        {
            get { return closeCities; }
        }

        /// <summary>
        /// Finds which are the closest cities. Used by the initial population.
        /// </summary>
        /// <param name="numberOfCloseCities">Number of cities that are important.</param>
        public void FindClosestCities(int numberOfCloseCities)
        {
            double currentBest;
            int currentBestIndex = 0;
            Link currentLink;
            // Picks are nulled in this copy so the real Links list is left untouched.
            Link[] LinksCopy = new Link[links.Count];
            links.CopyTo(LinksCopy);

            // At most Count - 1 picks, since a link back to this city itself is never picked.
            if (numberOfCloseCities > Links.Count - 1)
            {
                numberOfCloseCities = Links.Count - 1;
            }

            closeCities.Clear();
            for (int i = 0; i < numberOfCloseCities; i++)
            {
                currentBest = double.MaxValue;
                currentBestIndex = -1;
                currentLink = null;
                for (int j = 0; j < Links.Count; j++)
                {
                    // Strict less-than: on equal weights the earlier link wins.
                    if (LinksCopy[j] != null && links[j].Weight < currentBest && links[j].Connection2 != id)
                    {
                        currentLink = links[j];
                        currentBest = links[j].Weight;
                        currentBestIndex = j;
                    }
                }
                // Stores the position in Links, not a city id read from the link. Population uses
                // these values as city indexes, so Links[j] is expected to lead to city j.
                closeCities.Add(currentBestIndex);
                LinksCopy[currentBestIndex] = null;
            }
        }
	}
}
