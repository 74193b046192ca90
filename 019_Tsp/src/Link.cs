/*
 * Represents one directed weighted edge from node1 to node2; ToString gives the same tab-separated
 * line that Graph.Save writes.
 */
namespace Tsp
{
    public class Link
    {
        public Node node1, node2;
        public int weight;
        
        public Link(Node n1, Node n2, int weight)
        {
            this.node1 = n1;
            this.node2 = n2;
            this.weight = weight;
        }

        public override string ToString()
        {
            return node1.id + "\t" + node2.id + "\t" + weight;
        }
    }
}
