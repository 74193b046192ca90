/*
 * Stores a weighted graph for the TSP code in three forms: Node objects with their links, a flat
 * list of directed links with each edge added in both directions, and two square matrices of size
 * nbNodes+1. Index 0 is a placeholder node, so ids run from 1 to nbNodes and matrix row and column
 * 0 hold Int32.MaxValue. ResetAdyM builds adyM from the node links and floydM from
 * Utils.GetFloydWarshallM; Random, Load and TakeOnlyKClosestEdges each call it after changing
 * links. The graph can also be saved, loaded and converted to GA cities.
 */
using Tsp.GA;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;

namespace Tsp
{
    public class Graph
    {
        /// <summary>
        /// A single static generator, seeded from the clock, serves every Random call.
        /// </summary>
        private static Random r = new Random((int)DateTime.Now.Ticks);
        private List<Node> nodes; // nodes[0] es el nulo
        private List<Link> links;

        public int nbNodes;
        public int[,] adyM;
        public int[,] floydM;

        /// <summary>
        /// Every pair i&lt;j gets an edge weighted r.Next(max_weight), that is 0 to max_weight-1,
        /// so the graph is complete.
        /// </summary>
        public static Graph Random(int nbNodes, int max_weight)
        {
            Graph g = new Graph();
            g.nbNodes = nbNodes;
            g.CreateNodes(nbNodes);
            for (int i = 1; i <= nbNodes; i++)
                for (int j = i + 1; j <= nbNodes; j++)
                    g.AddLink(i, j, r.Next(max_weight));

            g.ResetAdyM();
            
            return g;
        }

        public static Graph Random(int nbNodes)
        {
            return Graph.Random(nbNodes, 100000);
        }

        /// <summary>
        /// Names are appended directly to folder, so folder must end with its own separator.
        /// </summary>
        public static void CreateRandomTestSet(string folder, int minNbNodes, int maxNbNodes, int repetitions)
        {
            for (int n = minNbNodes; n <= maxNbNodes; n++)
            {
                for (int i = 0; i < repetitions; i++)
                {
                    Graph g = Random(n);
                    string path = folder + "graph_" + n + "_" + i + ".txt";
                    g.Save(path);
                }
            }
        }

        public Graph()
        {
            nodes = new List<Node>();

            links = new List<Link>();

            nbNodes = 0;
        }

        public Node GetNode(int id) {
            return nodes[id];
        }

        /// <summary>
        /// Skips the placeholder at index 0; the result is the root bound used by State.
        /// </summary>
        public int GetSumMinWeight()
        {
            int sum = 0;
            for (int i = 1; i <= nbNodes; i++)
                sum += nodes[i].minLinkWeight;

            return sum;
        }

        /// <summary>
        /// A missing edge is stored as Int32.MaxValue, the same marker used for row and column 0.
        /// </summary>
        public bool ExistLink(int id1, int id2)
        {
            return adyM[id1, id2] != Int32.MaxValue;
        }

        public int GetWeight(int id1, int id2)
        {
            return adyM[id1, id2];
        }

        public void AddNode(int id, int numNodes)
        {
            Node node = new Node(id, numNodes);
            nodes.Add(node);
        }

        /// <summary>
        /// Each edge becomes two directed Links, one in each node and both in links, so Save writes
        /// every edge once per direction.
        /// </summary>
        public void AddLink(int id_node1, int id_node2, int weight) {
            Node n1 = GetNode(id_node1);
            Node n2 = GetNode(id_node2);
            if (n1 != null && n2 != null) {
                Link l1 = new Link(n1, n2, weight);
                Link l2 = new Link(n2, n1, weight);
                n1.AddLink(l1);
                n2.AddLink(l2);

                links.Add(l1);
                links.Add(l2);
            }
        }

        public void ResetAdyM()
        {
            // adyM is assigned first, and only then is GetFloydWarshallM called with this graph.
            this.adyM = CreateAdyMatrix();
            this.floydM = Utils.GetFloydWarshallM(this);
        }

        /// <summary>
        /// Returns a new matrix on each call, which lets State3 reduce it in place. The diagonal is
        /// 0 and missing links are Int32.MaxValue. Example: two nodes joined by weight 7 give rows
        /// 1 and 2 of [MaxValue, 0, 7] and [MaxValue, 7, 0].
        /// </summary>
        public int[,] CreateAdyMatrix()
        {
            int[,] m = new int[nbNodes + 1, nbNodes + 1];
            for (int i = 0; i <= nbNodes; i++) {
                m[0, i] = int.MaxValue;
                m[i, 0] = int.MaxValue;
            }
            for (int i = 1; i <= nbNodes; i++) {
                Node n = GetNode(i);
                for (int j = 1; j <= nbNodes; j++) {
                    if (i == j) m[i,j] = 0;
                    else {
                        Link l = n.links[j];
                        if (l != null) {
                            m[i, j] = l.weight;
                        }
                        else {
                            m[i, j] = int.MaxValue;
                        }
                    }
                }
            }
            return m;
        }

        public void TakeOnlyKClosestEdges(int kClosest)
        {
            // Rebuilds the flat list from whatever links each node keeps after trimming, the
            // placeholder included, and then rebuilds both matrices.
            links.Clear();
            foreach (Node node in nodes)
            {
                node.TakeOnlyKClosestEdges(kClosest);
                node.ResetIterator();
                while (!node.EndIterator())
                {
                    links.Add(node.NextLink());
                }
            }
            ResetAdyM();
        }

        // formato: ver /data/TSP_1_a_5_NNodos_0.txt
        public void Load(string path)
        {
            // Any read or parse error is printed and then passed on to the caller, since the graph
            // may be left partly built with adyM unset.
            try
            {
                StreamReader lector = new StreamReader(path);
                // The first line is the node count, and each later line is one edge written as
                // id1, id2 and weight separated by tabs.
                this.nbNodes = int.Parse(lector.ReadLine());
                CreateNodes(this.nbNodes);
                while (!lector.EndOfStream)
                {
                    // A blank line, including a trailing one, has no tokens, so it fails the
                    // three-token check and aborts the load.
                    AddLink(lector.ReadLine());
                }
                ResetAdyM();
                lector.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Write errors are printed and not rethrown.
        /// </summary>
        public void Save(string path) {
            try
            {
                StreamWriter escritor = new StreamWriter(path);
                escritor.WriteLine(this.nbNodes);
                foreach (Link link in links)
                {
                    escritor.WriteLine("{0}\t{1}\t{2}", link.node1.id, link.node2.id, link.weight);
                }
                escritor.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + e.ToString());
            }
        }

        public void Print()
        {
            Console.WriteLine(this.ToString());
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            // nodes.Count includes the placeholder, so this prints nbNodes+1, not the count that
            // Save writes.
            sb.Append(nodes.Count);
            sb.Append("\n");
            for (int i = 1; i < nodes.Count; i++)
            {
                Node n = nodes[i];
                sb.Append(n.ToString());
                sb.Append("\n");
            }
            sb.Append("\n");
            for (int i = 0; i < links.Count; i++)
            {
                Link l = links[i];
                sb.Append(l.ToString());
                if (i < (links.Count) - 1) sb.Append("\n"); // para evitar el último salto de línea
            }

            return sb.ToString();
        }

        // Métodos privados
        
        private void CreateNodes(int n)
        {
            // Creates n+1 nodes so that each list index equals the node id, with node 0 as the
            // placeholder.
            for (int i = 0; i <= n; i++)
                AddNode(i, n);
        }

        private void AddLink(string line)
        {
            //1   2   786
            string[] tokens = line.Split(new string[] { "\t" }, StringSplitOptions.RemoveEmptyEntries);
            if (tokens.Length != 3)
                throw new ArgumentException("The line must contain 3 tokens: " + line);
            int n1 = int.Parse(tokens[0]);
            int n2 = int.Parse(tokens[1]);
            // The weight is parsed as a float in the current culture and truncated toward zero:
            // 786.9 becomes 786.
            float w = float.Parse(tokens[2]);
            AddLink(n1, n2, (int)w);
        }

        /// <summary>
        /// City i in the list gets id i+1, and each city receives a link to every city, itself
        /// included. Afterwards each city finds its 5 closest cities.
        /// </summary>
        public GA.Cities AsTspGaCities()
        {
            GA.Cities cities = new GA.Cities();
            // Node[0] por alguna cuestión está en proceso de borrado
            for (int i = 1; i <= nbNodes; i++)
            {
                cities.Add(new GA.City(i));
            }

            //Se llena los Links de cada ciudad
            for (int i = 0; i < cities.Count; i++)
            {
                GA.City city = cities[i];
                for (int j = 0; j < cities.Count; j++)
                {
                    double distance;
                    // Missing edges cost 10,000,000, far above the weights Random gives by default
                    // (below 100,000), so the GA works on a complete matrix. The diagonal already
                    // passes ExistLink with weight 0.
                    if (ExistLink(i + 1, j + 1)) distance = GetWeight(i + 1, j + 1);
                    else if (i == j) distance = 0;
                    else distance = 10000000;

                    GA.Link aux = new GA.Link() { Connection1 = i + 1, Connection2 = j + 1, Weight = distance };
                    
                        city.Links.Add(aux);
                }
            }

            // Resetting the closest cities for all the cities:
            for (int i = 0; i < cities.Count; i++)
            {
                cities[i].FindClosestCities(5);
            }
           
            return cities;
        }
    }
}
