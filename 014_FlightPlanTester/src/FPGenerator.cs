/*
 * Builds flight plans from an ordered leg array. GetOptimizedFlighPlan asks the chosen
 * ITSPAlgorithm to turn waypoints into legs, while the GetDefaultFlightPlan overloads and
 * GetTestFlightPlan pass a ready leg array into GenerateFP. GenerateFP sets units and number
 * formatting, copies the fixes and adds eight stages in a fixed order. It then calls
 * UpdateReferences on every stage and finally CheckInitialLegs. The legs are split by position:
 * the first, which must be an IFLeg, forms the departure stage; the last, which must be a TFLeg,
 * forms the arrival stage; the ones between form the route stage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlightPlan;
using FlightPlanTester.TSPAlgorithms;

namespace FlightPlanTester
{
    public static class FPGenerator
    {
        /// <summary>
        /// The sorted legs carry their own waypoints, so an empty fix list is passed. An unknown
        /// algType makes GetTSPAlgorithm throw ArgumentException before any plan is built.
        /// </summary>
        public static FlightPlan.FlightPlan GetOptimizedFlighPlan(Waypoint[] wayPoints, TSPAlgorithmType algType)
        {
            ITSPAlgorithm alg = TSPAlgorithm.GetTSPAlgorithm(algType);
            Leg[] sortedList = alg.GetSortedPath(wayPoints);
            return GetDefaultFlightPlan(new Fix[0], sortedList);
        }

        public static FlightPlan.FlightPlan GetDefaultFlightPlan(Fix[] fixList, Leg[] legList)
        {
            // Both null and empty lists are rejected with ArgumentNullException. Lists of one or
            // two legs pass this check and are rejected later, when the stages are built.
            if ((legList == null) || (legList.Length == 0))
                throw new ArgumentNullException("legList");

            return GenerateFP(fixList, legList);
        }

        /// <summary>
        /// fixList is not checked here and must be non-null, since ToArray is called on it.
        /// </summary>
        public static FlightPlan.FlightPlan GetDefaultFlightPlan(List<Fix> fixList, List<Leg> legList)
        {
            if ((legList == null) || (legList.Count == 0))
                throw new ArgumentNullException("legList");

            return GetDefaultFlightPlan(fixList.ToArray(), legList.ToArray());
        }


        public static FlightPlan.FlightPlan GetTestFlightPlan()
        {
            // ToUse2 returns the fixes at index 0 and the legs at index 1, typed as object, so
            // these casts depend on that order.
            object[] toWork = ToUse2();
            Fix[] fixes = (Fix[])toWork[0];
            Leg[] legs = (Leg[])toWork[1];
            return GetDefaultFlightPlan(fixes, legs);
        }


        static Stage CreateStage(FlightPlan.FlightPlan fp, string id, Stage.Type type, string xmlComment)
        {
            Stage stage = new Stage(fp);
            stage.ID = id;
            stage.type = type;
            stage.XmlComment = xmlComment;
            return stage;
        }

        /// <summary>
        /// The two taxi stages are the only ones flagged ManualOnly. Like the takeoff, approach and
        /// land stages, they get no legs and are set to Ignore.
        /// </summary>
        static Stage CreateStageTaxi1(FlightPlan.FlightPlan fp)
        {
            Stage stageTaxi1 = CreateStage(fp, "taxi", Stage.Type.Taxi, "Taxi to runway");
            stageTaxi1.ManualOnly = true;
            stageTaxi1.Ignore = true;
            return stageTaxi1;
        }

        static Stage CreateStageTakeOff(FlightPlan.FlightPlan fp)
        {
            Stage stageTakeOff = CreateStage(fp, "takeoff", Stage.Type.TakeOff, "Take Off");
            stageTakeOff.Ignore = true;
            return stageTakeOff;
        }

        static Stage CreateStageDepart(FlightPlan.FlightPlan fp, Leg[] legList)
        {
            Stage stageDepart = CreateStage(fp, "depart", Stage.Type.Departure, "Depart stage");
            stageDepart.Name = "Departure Procedure";
            stageDepart.Description = "With the VAS in WP Navigation, this leg actually implements a Takeoff.";
            // Only legList[0] goes into this stage, as both its initial and its final leg, and the
            // leg's stage field is pointed back at this stage.
            Leg currLeg = legList[0];
            if (!(currLeg is IFLeg))
                throw new ArgumentException("The first leg in the sorted list must be an IFLeg");

            currLeg.stage = stageDepart;
            stageDepart.Add(currLeg);
            stageDepart.AddInitial(currLeg.ID);
            stageDepart.AddFinal(currLeg.ID);
            return stageDepart;
        }

        static Stage CreateStageRoute(FlightPlan.FlightPlan fp, Leg[] legList)
        {
            Stage stageRoute = CreateStage(fp, "CtrlLegs", Stage.Type.Route, "Traffic pattern extended with an iterative leg");
            stageRoute.Name = "Traffic pattern";

            // Three is the minimum because the first and last legs go to the depart and arrival
            // stages. With exactly 3 legs, legList[1] alone is both the route's initial and final
            // leg.
            if (legList.Length < 3)
                throw new ArgumentException("The leg list must contain at less 3 legs.");

            // With 5 legs, indices 1, 2 and 3 are added; index 1 becomes the initial leg and index
            // 3 the final one.
            for (int i=1; i < legList.Length - 1; i++)
            {
                legList[i].stage = stageRoute;
                stageRoute.Add(legList[i]);
            }
            stageRoute.AddInitial(legList[1].ID);
            stageRoute.AddFinal(legList[legList.Length - 2].ID);
            return stageRoute;
            
        }

        static Stage CreateStageArrival(FlightPlan.FlightPlan fp, Leg[] legList)
        {
            Stage stageArrival = CreateStage(fp, "arrival", Stage.Type.Arrival, "In this example, arrival actually finalizes the FP");
            stageArrival.Name = "Arrival";
            stageArrival.Description = "Set head of runway as destination together with 0kt speed.";

            // The last leg is the arrival stage's only leg. The legs built by TSPAlgorithm end on
            // a TFLeg with ID "arrive", which passes this check.
            Leg currLeg = legList[legList.Length-1];
            if (!(currLeg is TFLeg))
                throw new ArgumentException("The last leg in the sorted list must be a TFLeg");

            currLeg.stage = stageArrival;
            stageArrival.Add(currLeg);
            stageArrival.AddInitial(currLeg.ID);
            stageArrival.AddFinal(currLeg.ID);
            return stageArrival;
        }

        static Stage CreateStageApproach(FlightPlan.FlightPlan fp)
        {
            Stage stageApproach = CreateStage(fp, "approach", Stage.Type.Approach, "Approach stage");
            stageApproach.Ignore = true;
            return stageApproach;
        }

        static Stage CreateStageLand(FlightPlan.FlightPlan fp)
        {
            Stage stageLand = CreateStage(fp, "land", Stage.Type.Land, "Landing stage");
            stageLand.Ignore = true;
            return stageLand;
        }

        static Stage CreateStageTaxi2(FlightPlan.FlightPlan fp)
        {
            Stage stageTaxi2 = CreateStage(fp, "taxi2", Stage.Type.Taxi, "Final Taxi");
            stageTaxi2.ManualOnly = true;
            stageTaxi2.Ignore = true;
            return stageTaxi2;
        }

        /// <summary>
        /// Index 0 is the first taxi stage, which CheckInitialLegs inspects. The depart, route and
        /// arrival creators together take every leg in legList by position.
        /// </summary>
        static void AddStagesToFlightPlan(FlightPlan.FlightPlan fp, Leg[] legList)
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

        static void AddLocaleSettings(FlightPlan.FlightPlan fp)
        {
            // Distances and altitudes are both in feet and speeds are in knots. With '.' as the
            // decimal separator and an empty group separator, a value such as 1234.5 gets no
            // thousands mark.
            fp.LocaleInfo.speedUnits = Utils.Units.Speed.kt;
            fp.LocaleInfo.altitudeUnits = Utils.Units.Length.ft;
            fp.LocaleInfo.distanceUnits = Utils.Units.Length.ft;
            fp.LocaleInfo.fprovider.NumberDecimalSeparator = ".";
            fp.LocaleInfo.fprovider.NumberGroupSeparator = "";
        }

        static void CheckInitialLegs(FlightPlan.FlightPlan fp)
        {
            // Only the stage at index 0 is inspected. Any initial leg there that is not an IFLeg,
            // IRFLeg or TOLeg aborts generation with a plain Exception.
            foreach (Leg initialLeg in fp.stages[0].initialLegs)
            {
                if (!(initialLeg is IFLeg) && !(initialLeg is IRFLeg) && !(initialLeg is TOLeg))
                {
                    throw new Exception(String.Format("Leg {0} cannot be an initial flightplan leg.", initialLeg.ID));
                }
            }
        }

        private static FlightPlan.FlightPlan GenerateFP(Fix[] fixList, Leg[] legList)
        {
            FlightPlan.FlightPlan fp = new FlightPlan.FlightPlan();
            AddLocaleSettings(fp);

            //Set the fix list
            for (int i = 0; i < fixList.Length; i++)
            {
                fp.Fixes.Add(fixList[i]);
            }

            fp.id = "AutoGenFP";    
            fp.name = "Auto-generated FlightPlan";
            fp.description = "Auto-generated FlightPlan description";

            // A leg list with a wrong first or last leg type, or fewer than 3 legs, throws here,
            // and no plan is returned.
            AddStagesToFlightPlan(fp, legList);

            // UpdateReferences runs on each stage only once all eight stages are in fp.stages. It
            // must come before CheckInitialLegs, which reads the first stage's initialLegs.
            for (int i = 0; i < fp.stages.Count; i++)
            {
                fp.stages[i].UpdateReferences();
            }

            CheckInitialLegs(fp);
            return fp;
        }

        /// <summary>
        /// Uses the same object[] layout as ToUse2, fixes first and then legs. Here the fix list
        /// holds a runway fix, the final leg's waypoint is built on that fix, and the second leg is
        /// a DFLeg.
        /// </summary>
        private static object[] ToUse()
        {
            //Create start runway fix
            string name = "Barcelona-El Prat LEBL 02 Runway";
            string xmlComment = "Runway L12 of Barcelona airport";
            RwyFix runway = new RwyFix("LEBL02", name, xmlComment, new GPSCoords(41.287772, true), new GPSCoords(2.08484, false), 2, 190, 2598);

            //Create legs and waypoints

            //depart 1 (IFLeg)
            Waypoint p1 = new Waypoint(240, 600, new GPSCoords(41.387656271656847, true), new GPSCoords(2.1228779879081490, false), false, null);
            IFLeg depart1 = new IFLeg(null, "depart", p1, null, null, null);

            //toscan (DF)
            Waypoint pScan = new Waypoint(null, null, new GPSCoords(41.428783208026623, true), new GPSCoords(1.9390696732280203, false), false, null);
            DFLeg toScan = new DFLeg(null, "toscan", pScan, "basicScan", null, null);

            //Basic scan
            Waypoint p4 = new Waypoint(null, null, new GPSCoords(41.149178834730121, true), new GPSCoords(1.6463214574160977, false), false, null);
            TFLeg torwy = new TFLeg(null, "basicScan", p4, "torwy", null, null);
            BasicScan basicScan = new BasicScan(null, "basicScan", p4, "torwy", null, null,
                                                -15000, // _begin
                                                35000,   // _end
                                                65.0,    // _interval
                                                10000, // _radius
                                                null, null, null, null);

            //torwy (TFLeg)
            Waypoint p5 = new Waypoint(null, null, new GPSCoords(41.202053345088943, true), new GPSCoords(2.0462758124405607, false), false, null);
            TFLeg torwyLeg = new TFLeg(null, "torwy", p5, null, null, null);

            //final-approach (TF)
            Waypoint p6 = new Waypoint(0, null, runway, false, null);
            TFLeg fApproach = new TFLeg(null, "final-approach", p6, null, null, null);
            
            Fix[] fixList = new Fix[] { runway };
            Leg[] legList = new Leg[] { depart1, toScan, torwy, torwyLeg, fApproach };
            return new object[] { fixList, legList };
        }

        /// <summary>
        /// Builds a five-leg chain with no fixes: one IFLeg followed by four TFLegs, which
        /// satisfies the stage builders' first-leg and last-leg type rules.
        /// </summary>
        private static object[] ToUse2()
        {
            //COMPLETE SAME WAYPOINTS AS ToUse
            Waypoint p1 = new Waypoint(240, 600, new GPSCoords(41.387656271656847, true), new GPSCoords(2.1228779879081490, false), false, null);
            Waypoint pScan = new Waypoint(null, null, new GPSCoords(41.428783208026623, true), new GPSCoords(1.9390696732280203, false), false, null);
            Waypoint p4 = new Waypoint(null, null, new GPSCoords(41.149178834730121, true), new GPSCoords(1.6463214574160977, false), false, null);
            Waypoint p5 = new Waypoint(null, null, new GPSCoords(41.202053345088943, true), new GPSCoords(2.0462758124405607, false), false, null);
            Waypoint p6 = new Waypoint(null, null, new GPSCoords(41.287772, true), new GPSCoords(2.08484, false), false, null);

            // The fourth argument holds the ID of the following leg, e.g. "toscan" passes
            // "basicScan". The depart, torwy and final-approach legs pass null.
            IFLeg depart1 = new IFLeg(null, "depart", p1, null, null, null);
            TFLeg toScan = new TFLeg(null, "toscan", pScan, "basicScan", null, null);
            TFLeg torwy = new TFLeg(null, "basicScan", p4, "torwy", null, null);
            TFLeg torwyLeg = new TFLeg(null, "torwy", p5, null, null, null);
            TFLeg fApproach = new TFLeg(null, "final-approach", p6, null, null, null);

            Fix[] fixList = new Fix[0];
            Leg[] legList = new Leg[] { depart1, toScan, torwy, torwyLeg, fApproach };
            return new object[] { fixList, legList };
        }
    }
}
