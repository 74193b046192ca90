/*
 * Turns an ordered array of legs into a complete FlightPlan with fixed metadata, locale settings
 * and eight stages. The optimizing entry points let a TSP algorithm sort waypoints into legs. They
 * then pass those legs, with an empty fix list, to GetDefaultFlightPlan, which rejects a null or
 * empty leg list and calls GenerateFP. GenerateFP fills in the locale, fixes and metadata and adds
 * the stages. It then calls UpdateReferences on every stage before CheckInitialLegs validates the
 * first stage. Only the depart, route and arrival stages receive legs (the first leg, the middle
 * legs and the last leg), so a plan needs at least three legs.
 */
using System;
using System.Collections.Generic;

using FlightPlan.Optimizer.TSPAlgorithms;
using Utils;

namespace FlightPlan.Optimizer
{
    public static class FPGenerator
    {
        /// <summary>
        /// Picks the algorithm through TSPAlgorithm.GetTSPAlgorithm, which throws ArgumentException
        /// for any type other than TypeBB or TypeGA. Sorting runs synchronously on the calling
        /// thread, and the resulting legs are paired with an empty fix array.
        /// </summary>
        public static FlightPlan GetOptimizedFlighPlan(Waypoint[] wayPoints, TSPAlgorithmType algType)
        {
            // Create the TSP algorithm
            ITSPAlgorithm alg = TSPAlgorithm.GetTSPAlgorithm(algType);
            Leg[] legArray = alg.GetSortedPath(wayPoints);

            return GetDefaultFlightPlan(new Fix[0], legArray);
        }
        /// <summary>
        /// Works like the type-based overload but reuses a caller-supplied algorithm, so its
        /// configured options (such as Knn on the branch and bound algorithm) and its event
        /// handlers apply. A null alg throws NullReferenceException.
        /// </summary>
        public static FlightPlan GetOptimizedFlighPlan(Waypoint[] wayPoints, ITSPAlgorithm alg)
        {
            Leg[] legArray = alg.GetSortedPath(wayPoints);

            return GetDefaultFlightPlan(new Fix[0], legArray);
        }

        public static FlightPlan GetDefaultFlightPlan(Fix[] fixList, Leg[] legList)
        {
            // An empty leg list is also reported as ArgumentNullException. A null fixList is not
            // checked here and fails later, when GenerateFP reads its Length.
            if (legList == null || legList.Length == 0) 
                throw new ArgumentNullException("legList");

            return GenerateFP(fixList, legList);
        }

        public static FlightPlan GetDefaultFlightPlan(List<Fix> fixList, List<Leg> legList)
        {
            if (legList == null || legList.Count == 0) 
                throw new ArgumentNullException("legList");

            // Both lists are copied to arrays, so a null fixList throws NullReferenceException at
            // ToArray.
            return GetDefaultFlightPlan(fixList.ToArray(),legList.ToArray());
        }

		public static FlightPlan GetTestFlightPlan()
		{
		     // ToUse2 returns the fixes at index 0 and the legs at index 1, and the two casts rely
		     // on that order.
		     object[] objList = ToUse2();
		     Fix[] fixesList = (Fix[])objList[0];
		     Leg[] legList = (Leg[])objList[1];
		     return FPGenerator.GetDefaultFlightPlan(fixesList, legList);
    	}
        /// <summary>
        /// Sets the fields common to every stage. The stage is linked to fp only through its
        /// constructor; it is not added to fp.stages here, which AddStagesToFlightPlan does.
        /// </summary>
        private static Stage CreateStage(FlightPlan fp, string id, Stage.Type type, string xmlComment)
        {
            Stage stage = new Stage(fp);
            stage.ID = id;
            stage.type = type;
            stage.XmlComment = xmlComment;
            return stage;
        }

        private static Stage CreateStageTaxi1(FlightPlan fp)
        {
            Stage stage = CreateStage(fp, "taxi", Stage.Type.Taxi, "Taxi to runway");
            // Taxi stages are both manual-only and ignored, whereas take-off, approach and land
            // are only ignored.
            stage.ManualOnly = true;
            stage.Ignore = true;
            return stage;
        }

        private static Stage CreateStageTakeOff(FlightPlan fp)
        {
            Stage stage = CreateStage(fp, "takeoff", Stage.Type.TakeOff, "Take Off");
            stage.Ignore = true;
            return stage;
        }

        private static Stage CreateStageDepart(FlightPlan fp, Leg[] legList)
        {
            Stage stage = CreateStage(fp, "depart", Stage.Type.Departure, "Depart stage");
            stage.Name = "Departure Procedure";
            stage.Description = "With the VAS in WP Navigation, this leg actually implements a Takeoff.";

            // Verify the first Leg of the sorted list.
            Leg firstLeg = legList[0];
            // Legs built through TSPAlgorithm.CreateAndAddPoints start with an IFLeg, so this
            // check mainly matters for hand-built lists such as the test plan.
            if (!(firstLeg is IFLeg))
                throw new ArgumentException("The first leg in the sorted list must be an IFLeg");

            // Associate the stage to the leg
            firstLeg.stage = stage;
            stage.Add(firstLeg);

            // Set as initial and final stage
            stage.AddInitial(firstLeg.ID);
            stage.AddFinal(firstLeg.ID);
           
            return stage;
        }

        private static Stage CreateStageRoute(FlightPlan fp, Leg[] legList)
        {
            Stage stage = CreateStage(fp, "CtrlLegs", Stage.Type.Route, "Traffic pattern extended with an iterative leg");
            stage.Name = "Traffic pattern";

            // At least three legs are needed because the first and last belong to depart and
            // arrival. For five legs, indices 1 to 3 join this stage, with legs[1] initial and
            // legs[3] final; for exactly three, legs[1] is both.
            if (legList.Length < 3)
                throw new ArgumentException("The leg list must contain at less 3 legs.");
            for (int i = 1; i < legList.Length-1; i++)
	   		{
                legList[i].stage = stage;
                stage.Add(legList[i]);
            }
            stage.AddInitial(legList[1].ID);
            stage.AddFinal(legList[legList.Length - 2].ID);

        	return stage;
        }

        private static Stage CreateStageArrival(FlightPlan fp, Leg[] legList)
        {
            Stage stage = CreateStage(fp, "arrival", Stage.Type.Arrival, "In this example, arrival actually finalizes the FP");
            stage.Name = "Arrival";
            stage.Description = "Set head of runway as destination together with 0kt speed.";

            // Verify the last Leg of the sorted list.
            Leg lastLeg = legList[legList.Length - 1];
            // CreateLegs ends every list with a TFLeg whose ID is "arrive", so legs produced
            // through CreateAndAddPoints pass this check.
            if (!(lastLeg is TFLeg))
                throw new ArgumentException("The last leg in the sorted list must be a TFLeg");

            // Associate the stage to the leg
            lastLeg.stage = stage;
            stage.Add(lastLeg);

            // Set as initial and final stage
            stage.AddInitial(lastLeg.ID);
            stage.AddFinal(lastLeg.ID);

            return stage;
        }

        private static Stage CreateStageApproach(FlightPlan fp)
        {
            Stage stage = CreateStage(fp, "approach", Stage.Type.Approach, "Approach stage");
            stage.Ignore = true;
            return stage;
        }

        private static Stage CreateStageLand(FlightPlan fp)
        {
            Stage stage = CreateStage(fp, "land", Stage.Type.Land, "Landing stage");
            stage.Ignore = true;
            return stage;
        }

        private static Stage CreateStageTaxi2(FlightPlan fp)
        {
            Stage stage = CreateStage(fp, "taxi2", Stage.Type.Taxi, "Final Taxi");
            stage.ManualOnly = true;
            stage.Ignore = true;
            return stage;
        }

        /// <summary>
        /// This order fixes the stage indices, and the first taxi stage ends up at index 0, which
        /// CheckInitialLegs reads. Depart, route and arrival throw on invalid leg lists, so a bad
        /// list stops generation before the remaining stages are added, and no plan is returned.
        /// </summary>
        private static void AddStagesToFlightPlan(FlightPlan fp, Leg[] legList) 
        {
            fp.stages.Add(CreateStageTaxi1(fp));
            fp.stages.Add(CreateStageTakeOff(fp));
            fp.stages.Add(CreateStageDepart(fp, legList));
            fp.stages.Add(CreateStageRoute(fp, legList));
            fp.stages.Add(CreateStageArrival(fp, legList));
            fp.stages.Add(CreateStageApproach(fp));
            fp.stages.Add(CreateStageLand(fp));
            fp.stages.Add(CreateStageTaxi2(fp));
        }

        /// <summary>
        /// Speeds are set in knots and altitudes and distances in feet. For numbers formatted with
        /// fprovider, 1234.5 is written as "1234.5", with "." as the decimal mark and no group
        /// separator.
        /// </summary>
        private static void AddLocaleSettings(FlightPlan fp)
        {
            fp.LocaleInfo.speedUnits = Units.Speed.kt;
            fp.LocaleInfo.altitudeUnits = Units.Length.ft;
            fp.LocaleInfo.distanceUnits = Units.Length.ft;
            fp.LocaleInfo.fprovider.NumberDecimalSeparator = ".";
            fp.LocaleInfo.fprovider.NumberGroupSeparator = "";         
        }

        /// <summary>
        /// Check that the initial legs of the flight plan are valid legs.
        /// </summary>
        private static void CheckInitialLegs(FlightPlan fp)
        {
            // Only the first stage's initialLegs are inspected, and only IFLeg, IRFLeg and TOLeg
            // are accepted. Any other leg type raises a plain Exception that names the leg ID.
            foreach (Leg leg in fp.stages[0].initialLegs)
            {
                bool isValid = (leg is IFLeg) || (leg is IRFLeg) || (leg is TOLeg);
                if (!isValid) 
                    throw new Exception(String.Format("Leg {0} cannot be an initial flightplan leg.",leg.ID));
            }
        }

        private static FlightPlan GenerateFP(Fix[] fixList, Leg[] legList)
        {
            FlightPlan fp = new FlightPlan();

            AddLocaleSettings(fp);

            // File of fix list
            for (int i = 0; i < fixList.Length; i++)
                fp.Fixes.Add(fixList[i]);

            // File generic info
            fp.id = "AutoGenFP";
            // Every generated plan gets the same ID, name and description.
            fp.name = "Auto-generated FlightPlan";
            fp.description = "Auto-generated FlightPlan description";

            // File of stages and legs
            AddStagesToFlightPlan(fp, legList);

            // Update default references. Needed to save the file with the correct info.
            for (int i = 0; i < fp.stages.Count; i++)
                fp.stages[i].UpdateReferences();

            // Runs after UpdateReferences has been called on every stage, so it checks the first
            // stage's initial legs in their final state.
            CheckInitialLegs(fp);

            return fp;
        }

        /// <summary>
        /// Builds a sample around a runway fix. The arrival waypoint is built from that fix rather
        /// than from raw coordinates, and the fix is returned in the fix array, so GenerateFP adds
        /// it to fp.Fixes. Fixes are at index 0 and legs at index 1, as in ToUse2.
        /// </summary>
        static private object[] ToUse()
        {
            string name = "Barcelona-El Prat LEBL 02 Runway";
            string comment = "Runway L12 of Barcelona airport";

            RwyFix fix = new RwyFix("LEBL02", name, comment, new GPSCoords(41.287772, true), 
                                    new GPSCoords(2.08484, false), 2, 190, 2598);

            Waypoint begin = new Waypoint(240, 600, new GPSCoords(41.38765627165685, true), 
                                          new GPSCoords(2.122877987908149, false), false, null);
            IFLeg depart = new IFLeg(null, "depart", begin, null, null, null);

            Waypoint disOfTurn = new Waypoint(null, null, new GPSCoords(41.42878320802662, true),
                                    new GPSCoords(1.93906967322802, false), false, null);
            DFLeg turn = new DFLeg(null, "toscan", disOfTurn, "basicScan", null, null);

            Waypoint papia = new Waypoint(null, null, new GPSCoords(41.14917883473012, true),
                                    new GPSCoords(1.646321457416098, false), false, null);
            TFLeg hardTurn = new TFLeg(null, "basicScan", papia, "torwy", null, null);

            BasicScan scan = new BasicScan(null, "basicScan",
                                    papia, "torwy", null, null,
                                    -15000, 35000, 65, 10000, null, null, null, null);

            Waypoint finalLanding = new Waypoint(null, null, new GPSCoords(41.20205334508894, true),
                                    new GPSCoords(2.046275812440561, false), false, null);
            TFLeg torwy = new TFLeg(null, "torwy", finalLanding, null, null, null);

            Waypoint liberty = new Waypoint(0, null, fix, false, null);
            TFLeg arrival = new TFLeg(null, "final-approach", liberty, null, null, null);

            Fix[] fixes = new Fix[]{ fix };
            // Five legs: depart is the IFLeg required first and arrival the TFLeg required last,
            // leaving turn, hardTurn and torwy for the route stage.
            Leg[] legs = new Leg[] { depart, turn, hardTurn, torwy, arrival };

            return new object[] { fixes, legs };
        }

        /// <summary>
        /// Uses the same waypoint coordinates as ToUse, except that the final waypoint uses plain
        /// coordinates instead of a runway fix. Every leg after depart is a TFLeg, and no fixes are
        /// returned.
        /// </summary>
        static private object[] ToUse2()
        {
            // begin position
            Waypoint begin = new Waypoint(240, 600, new GPSCoords(41.38765627165685, true), 
                                          new GPSCoords(2.122877987908149, false), false, null);
            
            // turn position
            Waypoint disOfTurn = new Waypoint(null, null, new GPSCoords(41.42878320802662, true),
                                    new GPSCoords(1.93906967322802, false), false, null);
            // before region
            Waypoint papia = new Waypoint(null, null, new GPSCoords(41.14917883473012, true),
                                    new GPSCoords(1.646321457416098, false), false, null);
            // outside region
            Waypoint finalLanding = new Waypoint(null, null, new GPSCoords(41.20205334508894, true),
                                    new GPSCoords(2.046275812440561, false), false, null);
            // final position
            Waypoint liberty = new Waypoint(null, null, new GPSCoords(41.287772, true),
                                    new GPSCoords(2.08484, false), false, null);

            IFLeg depart = new IFLeg(null, "depart", begin, null, null, null);
            // The fourth argument repeats another leg's ID: turn points at "basicScan" (hardTurn's
            // ID) and hardTurn points at "torwy", while torwy and arrival pass null there.
            TFLeg turn = new TFLeg(null, "toscan", disOfTurn, "basicScan", null, null);
            TFLeg hardTurn = new TFLeg(null, "basicScan", papia, "torwy", null, null);
            TFLeg torwy = new TFLeg(null, "torwy", finalLanding, null, null, null);
            TFLeg arrival = new TFLeg(null, "final-approach", liberty, null, null, null);

            // Because the fix array is empty, GenerateFP adds nothing to fp.Fixes.
            Fix[] fixes = new Fix[] { };
            Leg[] legs = new Leg[] { depart, turn, hardTurn, torwy, arrival };

            return new object[] { fixes, legs };
        }
    }

}
