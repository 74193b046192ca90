/*
 * Base class for the waypoint-ordering algorithms. The static factory maps a TSPAlgorithmType to
 * its concrete class. CreateAndAddPoints turns an already ordered waypoint array into legs, one
 * per waypoint, which the subclasses return.
 */
using FlightPlan;
using System;

namespace FlightPlanTester.TSPAlgorithms
{
    public abstract class TSPAlgorithm : ITSPAlgorithm
    {
        //
        // ITSPAlgorithm interface implementation
        //

        public abstract string Name
        {
            get;
        }

        public abstract string Description
        {
            get;
        }

        public abstract TSPAlgorithmType Type
        {
            get;
        }

        public abstract Leg[] GetSortedPath(Waypoint[] points);
       
        //
        // Static members
        //

        public static ITSPAlgorithm GetTSPAlgorithm(TSPAlgorithmType type)
        {
            switch (type)
            {
                case TSPAlgorithmType.Type1:
                    return new TSPAlgorithm_1();

                case TSPAlgorithmType.Type2:
                    return new TSPAlgorithm_2();

                case TSPAlgorithmType.Type3:
                    return new TSPAlgorithm_3();

                default:
                    throw new ArgumentException("The type doesn't exist or isn't implemented.");
            };
        }

        //
        // Protected interface
        //
        protected Leg[] CreateAndAddPoints(Waypoint[] points)
        {
            // One leg is created per point, and point i becomes the destination of leg i, so the
            // legs keep the order of the points. Fewer than 3 points throws ArgumentException.
            Leg[] legs = CreateLegs(points.Length);
            AddToLegs(legs, points); 
            return legs;
        }

        private Leg[] CreateLegs(int count)
        {
            if (count < 3)
                throw new ArgumentException("Can't create less than 3 legs");
            Leg[] legs = new Leg[count];

            // IDs follow a fixed pattern. With count 5 they are depart, tf1, tf2, tf3 and arrive.
            // tf1 and tf2 pass the next tf ID as their fourth argument, while tf3, at index
            // count-2, passes null.
            legs[0] = new IFLeg(null, "depart", null, null, null, null);
            
            for (int i = 1; i < count - 1; i++)
            {
                string destination = String.Format("tf{0}", i);
                string curve = String.Format("tf{0}", i + 1);
                if (i == count - 2)
                {
                    legs[i] = new TFLeg(null, destination, null, null, null, null);
                }
                else
                {
                    legs[i] = new TFLeg(null, destination, null, curve, null, null);
                }
            }

            legs[count - 1] = new TFLeg(null, "arrive", null, null, null, null);

            return legs;
        }

        private void AddToLegs(Leg[] legs, Waypoint[] points)
        {
            for (int i = 0; i < legs.Length; i++)
            {
                legs[i].Destination = points[i];
            }
        }
    }
}
