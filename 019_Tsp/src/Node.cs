/*
 * Stores a node's links in an array indexed by the other node's id, with a live-link count and the
 * lightest weight seen. TakeOnlyKClosestEdges prunes it to the k lightest links. ResetIterator,
 * EndIterator and NextLink walk the non-null slots in id order using a cursor stored on the node,
 * so only one walk per node can run at a time.
 */
namespace Tsp
{
    public class Node
    {
        public int id;
        public int minLinkWeight;
        public Link[] links;
        private int count;
        private int index = -1;
        private int currentCount = 0;
        public Node(int id, int numNodes)
        {
            this.id = id;
            this.minLinkWeight = int.MaxValue;
            // The extra slot lets ids run from 0 to numNodes inclusive.
            this.links = new Link[numNodes + 1];
            count = 0;
        }
        // nb links
        public int CountLinks
        {
            get { return count; }
        }
        public void AddLink(Link l)
        {
            // A second link to the same node replaces the first without raising count;
            // minLinkWeight only ever decreases.
            if (links[l.node2.id] == null)
                count++;
            links[l.node2.id] = l;
            if(l.weight < minLinkWeight)
                this.minLinkWeight = l.weight;
        }

        public bool ExistLinkWith(int idOtherNode)
        {
            return links[idOtherNode] != null;
        }

        public Link GetLinkWith(int idOtherNode)
        {
            return links[idOtherNode];
        }

        /// <summary>
        /// Picks the lightest remaining link k times, ties going to the lower id. For weights 7, 3,
        /// 9, 3 to nodes 1-4 and k = 2, it keeps nodes 2 and 4. It does nothing when k is not below
        /// count.
        /// </summary>
        public void TakeOnlyKClosestEdges(int kClosest)
        {
            if (kClosest >= count) return;

            //On prend les k plus proches arcs
            Link[] kClosestArcs = new Link[kClosest];
            for (int j = 0; j < kClosest; j++)
            {
                int min = int.MaxValue;
                int idxMin = -1;
                for (int i = 0; i < links.Length; i++)
                {
                    if(links[i] != null && links[i].weight < min)
                    {
                        min = links[i].weight;
                        idxMin = i;
                    }
                }
                if (idxMin != -1)
                {
                    kClosestArcs[j] = links[idxMin];
                    links[idxMin] = null;
                }
            }
            //On supprime les autres arcs
            for (int i = 0; i < links.Length; i++)
                links[i] = null;

            //On ajoute uniquement les k arcs les plus proches
            for (int i = 0; i < kClosest; i++)
            {
                int idOtherNode = kClosestArcs[i].node2.id;
                links[idOtherNode] = kClosestArcs[i];
                kClosestArcs[i] = null;
            }

            //Nouveau compteur
            this.count = kClosest;
        }

        public override string ToString()
        {
            return "Id=" + id + " \t nbLinks=" + count + " \t minW=" + minLinkWeight;
        }

        public void ResetIterator()
        {
            index = -1;
            currentCount = 0;
        }
        public bool EndIterator()
        {
            return currentCount == count;
        }
        /// <summary>
        /// Call ResetIterator first and check EndIterator before each call: past the last link the
        /// scan runs off the array and throws IndexOutOfRangeException.
        /// </summary>
        public Link NextLink()
        {
            do
            {
                index++;
            }
            while (links[index] == null);
            currentCount++;
            return links[index];
        }
    }
}
