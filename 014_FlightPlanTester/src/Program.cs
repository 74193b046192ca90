/*
 * Console driver that exercises flight plan parsing, generation and XML writing with files in
 * TestsFolder. Main parses a stored plan, then builds the fixed test plan and a branch-and-bound
 * plan from GetPath1, printing each leg's neighbours after every step. It writes the last plan to
 * demoFP.xml and parses that file back. Function2 runs a load, save, optimize, save sequence that
 * starts from FP_KML.xml.
 */
using System;
using FlightPlan;
using System.IO;

namespace FlightPlanTester
{
    public class Program
    {
        /// <summary>
        /// The folder that holds the test plans and receives the written ones; the first argument
        /// replaces it.
        /// </summary>
        public static string TestsFolder = "FlightPlanManagerTests";

        public static FlightPlan.FlightPlan LoadFP(string fileName)
        {
            // The whole file is read into one string and handed to XMLFPParser; a missing file
            // throws from File.ReadAllText.
            string all = File.ReadAllText(fileName);
            XMLFPParser parser = new XMLFPParser();
            parser.SetContent(all);
            FlightPlan.FlightPlan fp = parser.Parse();
            return fp;
        }

        public static void TestPrevLegs(FlightPlan.FlightPlan fp)
        {
            foreach (Stage stage in fp.stages)
            {
                foreach (Leg leg in stage.legsCol)
                {
                    Leg prevLeg = leg.Prev;
                    Leg nextLeg = leg.Next;
                    // A missing neighbour prints as [null], so a leg with no previous leg shows as
                    // "[null] -> id -> next id".
                    string prevID = prevLeg == null ? "[null]" : prevLeg.ID;
                    string nextID = nextLeg == null ? "[null]" : nextLeg.ID;
                    Console.WriteLine("Prev test succesfull {0} -> {1} -> {2}", prevID, leg.id, nextID);
                }
            }
        }

        public static void Main(string[] args)
        {
            // The optional first argument replaces TestsFolder before any path is combined with
            // it.
            if (args.Length > 0) TestsFolder = args[0];
            FlightPlan.FlightPlan fp = LoadFP(Path.Combine(TestsFolder, "Beechcraft-LEBL-BasicScan.xml"));
            TestPrevLegs(fp);


            Console.WriteLine("Creating Test FP...");
            fp = FPGenerator.GetTestFlightPlan();
            TestPrevLegs(fp);
            Console.WriteLine("done!");

            Console.WriteLine("Creating Optimized FP...");
            fp = FPGenerator.GetOptimizedFlighPlan(WayPointsGenerator.GetPath1(), TSPAlgorithms.TSPAlgorithmType.Type3);
            TestPrevLegs(fp);
            Console.WriteLine("done!");

            string filePath = Path.Combine(TestsFolder, "demoFP.xml");
            Console.WriteLine("Writing FP to {0}", filePath);
            FlightPlan.XMLFPWriter.Save(fp, filePath);
            Console.WriteLine("FP writed!");
            
            // Parsing the file that was just written checks that the saved plan reads back.
            FlightPlan.FlightPlan fp2 = LoadFP(filePath);

            Console.ReadLine();
        }


        public static void Function2()
        {
            string filePath = Path.Combine(TestsFolder, "FP_KML.xml");
            Console.WriteLine("Loading {0}...", filePath);
            FlightPlan.FlightPlan fp = LoadFP(filePath);
            Console.WriteLine("Done", filePath);

            filePath = Path.Combine(TestsFolder, "demoFP.xml");
            Console.WriteLine("Writing FP to {0}", filePath);
            FlightPlan.XMLFPWriter.Save(fp, filePath);
            Console.WriteLine("FP writed!");

            Console.WriteLine("Optimizing FP...");
            // Only the waypoints are kept. The loaded plan's stages and legs are replaced by the
            // generated default layout.
            Waypoint[] wayPoints = fp.GetAllWayPoints();
            fp = FPGenerator.GetOptimizedFlighPlan(wayPoints, TSPAlgorithms.TSPAlgorithmType.Type3);
            TestPrevLegs(fp);
            Console.WriteLine("done!");

            filePath = Path.Combine(TestsFolder, "demoFPOpt.xml");
            Console.WriteLine("Writing FP to {0}", filePath);
            FlightPlan.XMLFPWriter.Save(fp, filePath);
            Console.WriteLine("FP writed!");
        }
    } 
}
