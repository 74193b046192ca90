using System;
using System.Collections.Generic;

namespace Tsp.GA
{
	/// <summary>The population is basically a list of possible tour patterns.</summary>
	class Population : List<Tour>
	{
		private Tour bestTour = null;

		/// <summary>Get or set the best tour in the Population.</summary>
		public Tour BestTour
		{
			get { return bestTour; }
			set { bestTour = value; }
		}

		/// <summary>
		/// Create the initial population randomly.
		/// </summary>
		/// <param name="populationSize">The size of the population to initialize.</param>
		/// <param name="cityList">The list of cities to use.</param>
		/// <param name="rand">A number generator to use.</param>
		/// <param name="chanceToUseCloseCity">The odds (in percent) of picking a close city.</param>
		public void CreateRandomPopulation(int populationSize, Cities cityList, System.Random rand, int chanceToUseCloseCity)
		{
			int currentCity, firstCity, randomCity;
			for (int individual = 0; individual < populationSize; individual++)
			{
				//Create a random tour.
				Tour newTour = new Tour(cityList.Count);
				// Each tour starts at a random city and gains one successor per step, n - 1 steps
				// in all, then closes back to the start.
				currentCity = firstCity = rand.Next(cityList.Count);
				for (int next = 0; next < cityList.Count - 1; next++)
				{
					//Pick the next city to go to.
					do 
					{
						// A candidate is retried while it already has a successor (Connection2 not
						// -1) or is the current city, so only a city not yet entered is accepted.
						if ((rand.Next(100) < chanceToUseCloseCity) && cityList[currentCity].CloseCities.Count > 0)
						{
							randomCity = cityList[currentCity].CloseCities[rand.Next(cityList[currentCity].CloseCities.Count)];
						}
						else
						{
							randomCity = rand.Next(cityList.Count);
						}
					} while (newTour[randomCity].Connection2 != -1 || randomCity == currentCity);

					newTour[currentCity].Connection2 = randomCity;
					newTour[randomCity].Connection1 = currentCity;
					currentCity = randomCity;
				}

				//Complete the tour by linking the last random city to the first random city.
				newTour[currentCity].Connection2 = firstCity;
				newTour[firstCity].Connection1 = currentCity;

                //Determine distance totals.
                newTour.DetermineFitness(cityList);

				// Lower fitness is better; strict less-than keeps the earliest of equal tours as
				// BestTour.
				Add(newTour);
				
				//Do we have a new best tour?
				if (bestTour == null || newTour.Fitness < bestTour.Fitness)
					BestTour = newTour;
			}
        }
    }

}
