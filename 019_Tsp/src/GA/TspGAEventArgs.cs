using System;
using System.Collections.Generic;
using Tsp.BB;

namespace Tsp.GA {
    public class TspGAEventArgs : EventArgs {
        //Location of nodes
        private Cities cityList;
        //Best path
        private Tour bestTour;
        //Iteration number
        private int generation;
        //Helps to indicate that the processing is completed
        private bool complete;
        
        //Constructor for Incomplete process
        public TspGAEventArgs(){
            complete = false;
        }
        //Constructor for complete process
        public TspGAEventArgs(Cities cityList, Tour bestTour, int generation, bool complete){
            this.cityList = cityList;
            this.bestTour = bestTour;
            this.generation = generation;
            this.complete = complete;
        }
        
        //Getters and Setters
        public Cities CityList { get{ return this.cityList; }}
        public Tour BestTour { get{ return this.bestTour; }}
        public int Generation { get{ return this.generation; } set{ this.generation = value; }}
        
        public bool Complete { get{ return this.complete; } set{ this.complete = value; }}
       
        #region Convert
        //This method will construct an array of the cities that must be visited starting at node idNodeStart
        public int[] GetPathStartingAt(int idNodeStart){
            int last = 0;
            int next = bestTour[0].Connection1;
            List<int> found = new List<int>();
	
            foreach(City city in CityList) {//To construct the path we know the index of the last node visited and the next one to visit
                if (last == bestTour[next].Connection1){
                    last = next;
                    next = bestTour[next].Connection2;
                } else {
                    last = next;
                    next = bestTour[next].Connection1;
                }
                found.Add(last + 1);//Because the first node is the node 1 and not the node 0 (B&B conventions)
            }
	        //Then we change the first node
            int index = found.IndexOf(idNodeStart);
            List<int> toPasteAtBegin = found.GetRange(index, found.Count - index);
            found.RemoveRange(index,found.Count - index);
            found.InsertRange(0,toPasteAtBegin);
			return found.ToArray();
        }


        //Convert the result of the GA under the form of a State object for the B&B,
        //this facilitates the comparison between the 2 algorithms
        public State ToState(){
            State toReturn = new State();
            // The path starts at node 1 and holds every city, so k is its full length.
            toReturn.path = GetPathStartingAt(1);
            toReturn.k = toReturn.path.Length;
            toReturn.value = toReturn.GetPathValue();
            return toReturn;
        }
        #endregion
        


    }
}
