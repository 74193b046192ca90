/*
 * Provides a Windows Forms entry point plus console helpers for flight plans. Main only shows the
 * WFS selection form. Function2 runs a standalone pipeline: it parses an XML plan and writes it
 * back out, gathers all its waypoints, rebuilds a plan with the genetic TSP solver, prints each
 * leg's neighbours and saves the rebuilt plan.
 */
using System;
using System.IO;
using System.Windows.Forms;
using FlightPlan.Optimizer.GUI;
using FlightPlan.Optimizer.TSPAlgorithms;
using FlightPlan.Optimizer.Wfs;
using FlightPlan.Optimizer.Wfs.FeatureTypes;

namespace FlightPlan.Optimizer
{
    public class Program
    {
        /// <summary>
        /// Reads the whole file as one string and lets XMLFPParser build the plan from it. I/O
        /// errors from ReadAllText propagate to the caller.
        /// </summary>
        public static FlightPlan LoadFP(string fileName)
        {
            var content = System.IO.File.ReadAllText(fileName);
            var parser = new XMLFPParser();
            parser.SetContent(content);
            return parser.Parse();
        }
        
        public static void TestPrevLegs(FlightPlan fp)
        {
            foreach(Stage st in fp.stages)
            {
                foreach(Leg leg in st.legsCol)
                {
                     var p = leg.Prev;
                     var n = leg.Next;
                     // A null Prev or Next prints as [null], so the ID access never runs on null.
                     var prev = (p == null) ? "[null]" : p.ID;
                     var next = (n == null) ? "[null]" : n.ID;
                     Console.WriteLine("Prev test succesfull {0} -> {1} -> {2}",
                                        prev, leg.id, next);
                }
            }
        }

        private static void TestWfsFeaturesTypes()
        {
            Application.EnableVisualStyles();
            // Must run before the first window is created, which is why it comes before
            // Application.Run.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new WfsSelectForm());
            // Application.Run blocks until the form closes, and ReadLine then keeps the console
            // open until Enter is pressed.
            Console.ReadLine();
        }

        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            TestWfsFeaturesTypes();
        }

        public static void Function2() {
            string filename = "E:/DRAVIRIO/FlightPlanManagerTests/FP_KML.xml";
            Console.WriteLine("Loading {0}...", filename);
            
            FlightPlan fp = LoadFP(filename);
            
            Console.WriteLine("Done", filename);
            filename = "E:/DRAVIRIO/FlightPlanManagerTests/demoFP.xml";
            
            Console.WriteLine("Writing FP to {0}", filename);
            XMLFPWriter.Save(fp, filename);
            Console.WriteLine("FP writed!");

            Console.WriteLine("Optimizing FP...");
            Waypoint[] wps = fp.GetAllWayPoints();
            // The optimized plan replaces fp, so the link test and the second save work only on
            // the rebuilt plan.
            fp = FPGenerator.GetOptimizedFlighPlan(wps, TSPAlgorithmType.TypeGA);

            TestPrevLegs(fp);
            Console.WriteLine("done!");

            filename = "E:/DRAVIRIO/FlightPlanManagerTests/demoFPOpt.xml";
            
            Console.WriteLine("Writing FP to {0}", filename);
            XMLFPWriter.Save(fp, filename);
            Console.WriteLine("FP writed!");
        }
    }
}
