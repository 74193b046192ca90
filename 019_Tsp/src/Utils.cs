/*
 * Integer distance-matrix helpers, where Int32.MaxValue marks a missing edge: Floyd-Warshall
 * shortest paths on a matrix built by a Graph (optionally with some nodes cut out first), an
 * in-place row-and-column reduction that returns the total subtracted, a deep copy and a console
 * dump. ApplyFloydWarshall and Reduce change the array they receive, so Copy is how a caller keeps
 * the original.
 */
using System;

namespace Tsp {
    public static class Utils {
        public static void ApplyFloydWarshall(int[,] adyM, int n) {
            int i;
            for (i = 0; i < n; i++) {
                adyM[i,i] = 0;
            }
            int k;
            int ij;
            // Indices run from 1 through n, so the matrix needs at least n+1 rows and columns;
            // each pass of k lets node k serve as an intermediate stop.
            for (k = 1; k <= n; k++) {
                for (i = 1;i <= n;i++) {
                    for (int j=1;j <= n; j++) {
                        // Skipping MaxValue operands keeps a missing edge out of the sum, which
                        // would otherwise overflow into a negative distance.
                        if(adyM[i,k] != Int32.MaxValue && adyM[k,j] != Int32.MaxValue){
                            ij = adyM[i,k] + adyM[k,j];
                            if (adyM[i,j] > ij) adyM[i,j] = ij;
                        }
                    }
                }
            }
        }

        
        public static int[,] GetFloydWarshallM(Graph g){
            int[,] adyM = g.CreateAdyMatrix();
            ApplyFloydWarshall(adyM, g.nbNodes);
            return adyM;
        }
        
        public static int[,] GetFloydWarshallM (Graph g, int[] avoidNodes){
            int[,] adyM = g.CreateAdyMatrix();

            int n = g.nbNodes;
            for (int j = 0; j < avoidNodes.Length; j++ ){
                int node = avoidNodes[j];
                // Setting the avoided node's whole row and column (0 to n) to MaxValue means no
                // shortest path can enter or leave it.
                for (int i = 0; i <= n; i++ ){
                    adyM[i,node] = Int32.MaxValue;
                    adyM[node,i] = Int32.MaxValue;
                }
            }
            ApplyFloydWarshall(adyM, g.nbNodes);
            return adyM;            
        }


        public static void Print(int[,] mat){
            int h = mat.GetLength(0);
            int w = mat.GetLength(1);
            for (int i = 0; i < h; i++ ){
                for (int j = 0; j < w; j++){
                    Console.Write("[{0}, {1}] = {2} ",i,j,mat[i,j]);
                }
                Console.WriteLine();
            }
        }
        
        /// <summary>
        /// Each row, then each column, has its smallest finite off-diagonal entry subtracted from
        /// all its finite off-diagonal entries, and those minima are summed; for example, a row 4,
        /// 7, 9 becomes 0, 3, 5 and adds 4 to the cost.
        /// </summary>
        public static int Reduce(int[,] mat){
            int height = mat.GetLength(0);
            int width = mat.GetLength(1);
            int cost = 0;
            int minColumn;
            //Rows
            for (int i = 0; i < height; i++){ //from i to j
                minColumn = Int32.MaxValue;
                for(int j = 0; j < width; j++){
                    if (i != j && mat[i,j] != Int32.MaxValue && mat[i,j] < minColumn) minColumn = mat[i,j];
                }

                //Apply
                for (int j = 0; j < width; j++){
                    if (i != j && mat[i,j] != Int32.MaxValue){
                        mat[i,j] -= minColumn;
                    }
                }
                // A row with no finite entry leaves minColumn at MaxValue and adds nothing to the
                // cost.
                if (minColumn != Int32.MaxValue) cost += minColumn;
            }

            for (int i = 0; i < width; i++){ //Columns
                minColumn = Int32.MaxValue;
                for (int j = 0; j < height; j++){
                    if (i != j && mat[j,i] != Int32.MaxValue && mat[j,i] < minColumn) minColumn = mat[j,i];
                }
                
                for (int j = 0; j < height; j++){
                    if (i != j && mat[j,i] != Int32.MaxValue){
                        mat[j,i] -= minColumn;
                    }
                }
                if (minColumn != Int32.MaxValue) cost += minColumn;
            }
            return cost;
        }
        
        public static int[,] Copy (int[,] from){
            int h = from.GetLength(0);
            int w = from.GetLength(1);
            int[,] to = new int[h,w];
            for (int i = 0; i < h; i++){
                for (int j = 0; j < w; j++){
                    to[i,j] = from[i,j];
                }
            }
            return to;
        }
    }
}
