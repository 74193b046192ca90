/*
 * Runs the genetic TSP solver from public settings. BeginTsp stores the city list, rebuilds each
 * city's close-city list, validates the settings, then runs TspGA with a handler attached until
 * Begin returns. The handler keeps the latest event in lastResult. When verbose, it prints
 * progress, and on the final event it prints the tour as a walk of 1-based city ids.
 */
using System;
using System.Collections.Generic;

namespace Tsp.GA
{
	public class TspGARunner
	{
		public Cities cityList = null;
		public int populationSize = 10000;
		public int maxGenerations = 300000;
		public int mutation = 3;
		public int groupSize = 5;
		public int seed = 0;
		public int numberOfCloseCities = 5;
		public int chanceUseCloseCity = 90;
		public bool verbose = true;

		public TspGAEventArgs lastResult = null;
	
		public void BeginTsp()
		{
			if (cityList == null) throw new Exception("A cityList must be set before start the algorithm.");
			BeginTsp(cityList);
		}

		public void BeginTsp(Cities cityList)
		{
			if (cityList == null) throw new ArgumentNullException("cityList");

			this.cityList = cityList;

			// This runs before TestParameters, so close-city lists are rebuilt with
			// numberOfCloseCities even when validation then throws.
			cityList.ResetClosestCitiesDistances(numberOfCloseCities);

			TestParameters();

			TspGA tsp = new TspGA();

			tsp.NewBestTourFound += new TspGA.NewBestTourEventHandler(tsp_NewBestTourFound);
			tsp.Begin(populationSize, maxGenerations, groupSize, mutation, seed,chanceUseCloseCity ,cityList);
			tsp.NewBestTourFound -= new TspGA.NewBestTourEventHandler(tsp_NewBestTourFound);

			tsp = null;
		}

		void tsp_NewBestTourFound(object sender, TspGAEventArgs e)
		{
			lastResult = e;
			if (!verbose) return;

			Console.WriteLine("Best Tour Found");
			Console.WriteLine("Fitness    = {0}", e.BestTour.Fitness);
			Console.WriteLine("Generation = {0}", e.Generation);
			if (e.Complete)
			{
				Console.WriteLine("Complete = {0}", e.Complete);
				
				// Each tour entry holds two neighbours with no direction, so the walk remembers
				// the previous city and steps to the neighbour that is not it. It starts from city
				// 0 and its Connection1 neighbour. A valid tour of N cities prints N ids, the last
				// being city 0, printed as 1.
				int currentConn1 = 0;
				int currentConn2 = e.BestTour[0].Connection1;
				foreach (City c in e.CityList)
				{
					if (currentConn1 != e.BestTour[currentConn2].Connection1)
					{
						currentConn1 = currentConn2;
						currentConn2 = e.BestTour[currentConn2].Connection1;
					}
					else
					{
						currentConn1 = currentConn2;
						currentConn2 = e.BestTour[currentConn2].Connection2;
					}
					Console.Write("{0} -> ", currentConn1+1);
				}
			}
			Console.WriteLine();
		}

		private void TestParameters()
		{
			if (populationSize <= 0)
			{
				throw new Exception("You must specify a Population Size");
			}

			if (maxGenerations <= 0)
			{
				throw new Exception("You must specify a Maximum Number of Generations");
			}

			if (mutation < 0 || mutation > 100)
			{
				throw new Exception("Mutation must be between 0 and 100.");
			}

			if (groupSize < 2 || groupSize > populationSize)
			{
				throw new Exception("You must specify a Group (Neighborhood) Size between 2 and the population size.");
			}

			// Accepts 3 up to one less than the city count; with 10 cities that is 3 to 9.
			if (numberOfCloseCities < 3 || numberOfCloseCities >= cityList.Count)
			{
				throw new Exception("The number of nearby cities to evaluate for the greedy initial populations must be more than 3 and less than the total number of cities.");
			}

			// A percentage capped at 95, leaving at least a 5% chance that the initial population
			// picks a uniformly random next city.
			if (chanceUseCloseCity < 0 || chanceUseCloseCity > 95)
			{
				throw new Exception("The odds of using a nearby city when creating the initial population must be between 0% - 95%.");
			}

			if (seed < 0)
			{
				throw new Exception("You must specify a Seed for the Random Number Generator");
			}

			if (cityList.Count < 5)
			{
				throw new Exception("You must either load a City List file, or click the map to place at least 5 cities. ");
			}

		}
	}
}
