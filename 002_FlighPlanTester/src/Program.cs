/*
 * Builds a flight plan that uses knots for speed and feet for altitude and distance, with a dot
 * decimal separator and one departure fix; Main creates it and then waits for input.
 */
using System;

namespace FlighPlanTester
{
    public class Program
    {
        public static FlightPlan.FlightPlan GenerateFP()
        {
            FlightPlan.FlightPlan fp = new FlightPlan.FlightPlan();

            //Configure FP
            fp.LocaleInfo.speedUnits = Utils.Units.Speed.kt;
            fp.LocaleInfo.altitudeUnits = Utils.Units.Length.ft;
            fp.LocaleInfo.distanceUnits = Utils.Units.Length.ft;

            fp.LocaleInfo.fprovider.NumberDecimalSeparator = ".";       

            //Generate fixes etc.
            FlightPlan.Fix departureFix = new FlightPlan.Fix("LEBL02", "NAME", "DESC",
                new FlightPlan.GPSCoords(41.287772, true),
                new FlightPlan.GPSCoords(2.08484, false));
            // The departure fix is the only fix the plan holds when it is returned.
            fp.Fixes.Add(departureFix);

            return fp;
        }

        public static void Main(string[] args)
        {
            Console.WriteLine("Creating FP...");
            FlightPlan.FlightPlan file = GenerateFP();
            Console.WriteLine("FP created!");
            // Blocks until a line is entered, so the console stays open after the message.
            Console.ReadLine();
        }
    }
}
