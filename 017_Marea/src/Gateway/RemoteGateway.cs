/*
 * Keeps the transport addresses through which one remote gateway can be reached, one per link
 * found by the LinkManager. GetBestLink picks the address whose link has the lowest metric.
 * AddInterface adds an address only when its link is not yet listed.
 */
using System;
using System.Collections.Generic;
using log4net;

namespace Marea.Gateway
{
    public class RemoteGateway
    {
        public TransportAddress Id;
        SortedList<Link, TransportAddress> Interfaces;
        LinkManager links;

        public RemoteGateway(LinkManager links, TransportAddress control, TransportAddress Id)
        {
            // Links are ordered by metric; links of equal metric stay apart by identity.
            Interfaces = new SortedList<Link, TransportAddress>(Comparer<Link>.Create((a, b) => a.metric != b.metric
                ? a.metric.CompareTo(b.metric) : System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(a).CompareTo(System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(b))));
            Link l = links.GetLink(control);
            Interfaces.Add(l, control);
            this.Id = Id;
            this.links = links;
        }

        public TransportAddress GetBestLink()
        {
            Link l = null;
            // Among links of equal metric, the strict comparison keeps the first one met in the
            // list's order.
            foreach (KeyValuePair<Link, TransportAddress> pair in Interfaces)
            {
                if (l == null)
                    l = pair.Key;
                else
                {
                    // The metric is a cost: the cheapest link is the best.
                    if (pair.Key.metric < l.metric)
                        l = pair.Key;
                }
            }
            return Interfaces[l];
        }

        public void AddInterface(TransportAddress ta)
        {
            Link l = links.GetLink(ta);
            // The lookup uses the list's comparer, so only the same Link object counts as already
            // present, and the address already stored for it is kept.
            if (!Interfaces.ContainsKey(l))
                Interfaces.Add(l, ta);
        }

        internal void PrintInfo()
        {
            Console.WriteLine(Id.ToString());
        }
    }
}
