/*
 * Holds the GA city list and can have each city recompute its given number of nearest cities.
 */
using System.Collections.Generic;

namespace Tsp.GA
{
    public class Cities : List<City>
    {
        public void ResetClosestCitiesDistances(int numberOfCloseCities)
        {
            foreach (City city in this)
            {
                city.FindClosestCities(numberOfCloseCities);
            }
        }
    }
}
