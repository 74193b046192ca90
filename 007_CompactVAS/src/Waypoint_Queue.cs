/*
 * Flight plan store: waypoints sit in slots 0 to 15 of a synchronized list, each at the index
 * given by its id_ref, with a count of filled slots and a flag telling whether a plan is loaded.
 * Lookups walk the slots circularly from a given index. FlyNextWaypoint combines two such lookups
 * with a fly-by distance, so Navigation knows when to turn early toward the following waypoint.
 */
using System;
using USAL;
using VirtualAutopilotInterface;

namespace CompactVAS
{
    public class Waypoint_Queue
    {
        
        System.Collections.ArrayList FPQueue= System.Collections.ArrayList.Synchronized( new System.Collections.ArrayList());
        int CountWP = 0;
        bool flightplan = false;
        FCSGCalc FCSGMaths = new FCSGCalc();




        int WPReservedListCount = 16;
        public bool FP() 
        {
            if (flightplan) return true;
            else return false;
        }

        public Waypoint_Queue()
        {

            // 25 null slots are created so any index below WPReservedListCount can be read and
            // replaced without growing the list.
            for (int i = 0; i < 25; i++) 
            {

              FPQueue.Add(null);
            }

        }




        private void CloneWP( Waypoint inwp, out Waypoint outwp)
        {

          
            outwp = new global::USAL.Waypoint();
            outwp.altitude = inwp.altitude;
            outwp.id = inwp.id;
            // Dividing by 0.01745, close to pi/180, turns radians into degrees, so 0.7302 rad
            // becomes about 41.85.
            outwp.latitude = inwp.latitude/0.01745;
            outwp.longitude = inwp.longitude/0.01745;
            outwp.speed = inwp.speed;
        }


        public void Add_Waypoint( Waypoint new_WP)
        {

            Waypoint CloneFix;
            CloneWP(new_WP,out CloneFix);



           // Only id_ref 0 to 15 is accepted; any other id throws ArgumentException and leaves the
           // queue as it was.
           if (CloneFix.id.id_ref >= 0 && CloneFix.id.id_ref < WPReservedListCount)
           {
                // Replacing an occupied slot decrements the count first, so the net count is
                // unchanged; RemoveAt then Insert keeps the list length fixed.
                if (FPQueue[(int)CloneFix.id.id_ref] != null)
                {

                    CountWP--;
                }
              
                FPQueue.RemoveAt((int)CloneFix.id.id_ref);
                FPQueue.Insert((int)CloneFix.id.id_ref, CloneFix);


                CountWP++;
     
                flightplan = true;
            }
            else throw new System.ArgumentException("Out of range!");
           
        }


        public void RemovePreviousWayPoint(int index)
        { 
        
            // Indexes outside 0 to 15 are ignored. Emptying the last slot also resets the shared
            // waypoint index to -1 and clears the current waypoint.
            if ((index>=0)&& (index<WPReservedListCount))

            {

                if (FPQueue[index] != null) CountWP--;
                FPQueue[index] = null;

                if (CountWP==0)
                {
                    flightplan = false;
                    
                    GlobalArea.getInstance().AutoWPIndex = -1;
                    GlobalArea.getInstance().current_waypoint = null;

                   
                }
            }
            
        
        
        }

        public void ClearFP() 
        {

            for (int i = 0; i < WPReservedListCount; i++)
            {

                FPQueue[i] = null;

            }
            CountWP = 0;
            flightplan = false;
        
        }


        /// <returns> If it's found or not</returns>
        bool Find_nextWP_onQueue(int index, out int nextWP_index)
        {

            // Searches the slots after index, wrapping from 15 to 0, and stops on reaching index
            // again, so the slot at index is never returned. Example: index 3 with slots 1 and 5
            // filled gives 5; with only slot 1 filled it checks 4 to 15, then 0 and 1, and gives
            // 1.
            bool found = false;
            bool iterated16times = false;
            int c = index;
            if (c == 15) c = -1;

            while (found == false && iterated16times == false)
            {
                c++;
                if (c == index) { iterated16times = true; found = false; }
                else
                {
                    if (FPQueue[c] != null) found = true;


                }
                if (!found && c == 15) c = -1;
            }




            if (found)
            {
                nextWP_index =  c;
                return true;
            }
            else
            {

                nextWP_index = -999;
                return false;
            }

        }



         public double CalculateFlybyDistance(Waypoint wp1, Waypoint wp2)
        {        
        
        
            double deltachange= 0;

            //angulo entre la recta WP1->aircraft y wp1->wp2
            double v11 = (wp1.latitude - GlobalArea.getInstance().latitude * 180 / Math.PI);
            double v12 = (wp1.longitude - GlobalArea.getInstance().longitude * 180 / Math.PI);
            double  v21= (wp2.latitude - wp1.latitude);
            double  v22= (wp2.longitude - wp1.longitude);
            // Angle between the vector from the aircraft to wp1 and the leg from wp1 to wp2, both
            // in degree units; 0 means flying straight on.
            deltachange = Math.Acos((v11 * v21 + v12 * v22) / 
                (Math.Sqrt(v11 * v11 + v12 * v12)
                *Math.Sqrt(v21 * v21 + v22 * v22)));


            // bank angle
            double r = Math.Pow(300, 2) / (9.8 * Math.Tan(30 * Math.PI / 180)) * Math.Tan(deltachange / 2);



            // r is the turn radius v²/(g tan 30°) with v = 300, about 15,907 m, scaled by
            // tan(delta/2). A 90-degree turn gives about 15,907 m and a straight leg gives 0.
            return r;
        
        }




        /// <returns> The value of the WPqueue index next WP</returns>
        /// <returns> -999 if there's none</returns>
        public int FlyNextWaypoint(int index, out Waypoint waypoint, out double flybydistance)
        {
            waypoint = null;
            flybydistance = 0;
            

            Waypoint wpNext;
          



            bool found = false;
            //cogemos el siguiente wp(key)
            

            int wpNext_index;

           
                found = Find_nextWP_onQueue(index, out wpNext_index);


            if (found)
            {

                waypoint = (Waypoint)FPQueue[ wpNext_index];


               

                bool hayWP = false;

                int wp2WP_index;


                    hayWP = Find_nextWP_onQueue(wpNext_index, out wp2WP_index);


                if (hayWP)
                {

                    wpNext = (Waypoint)FPQueue[wp2WP_index];


                    double Course;
                    double Distance;
                    FCSGMaths.SGCourseAndDistance(waypoint.latitude, waypoint.longitude, GlobalArea.getInstance().altitude, wpNext.latitude, wpNext.longitude, out Course, out Distance);

                    // A following waypoint closer than 300 m counts as none, which leads to result
                    // 1 with its fixed 100 m fly-by.
                    if (Distance <300)
                        hayWP = false;
                   
                  

                }
                if (hayWP)
                {
              
                    
                    wpNext = (Waypoint)FPQueue[wp2WP_index];
                    flybydistance = CalculateFlybyDistance(waypoint, wpNext);
                    return 2;


                }
                else
                {
                    wp2WP_index = -999;
                    flybydistance = 100;
                    return 1;
                   
                }

            }

            
                // Result 0: no waypoint found, with a fly-by distance of -999.
                waypoint = null;
                flybydistance = -999;
                return 0;

        }

    }
}
