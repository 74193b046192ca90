/*
 * Keeps Fix objects in a KeyedCollection keyed by each fix's Id, so lookups go by id and adding a
 * second fix with an existing Id throws. DeepCopy and AppendXml both walk the fixes in insertion
 * order and hand each one to the matching Fix method.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;

//
// FixesCollection
//
// Class to handle instances of the Fix Class.
//
namespace FlightPlan
{
    public class FixesCollection : KeyedCollection<string, Fix>
    {
        public FixesCollection() {}

        protected override string GetKeyForItem(Fix item)
        {
            return item.Id;
        }
               
        /// \brief <see cref="Fix.DeepCopy"/> 
        public FixesCollection DeepCopy()
        {
            FixesCollection copy = new FixesCollection();
            foreach ( Fix f in this )
            {
                copy.Add(f.DeepCopy());
            }
            return copy;
        }
        /// \brief <see cref="Fix.AppendXml"/> 
        public void AppendXml (XmlElement fpElement)
        {
            if(fpElement == null) throw new ArgumentNullException("fpElement");

            XmlHelper.AddComment(fpElement, "List of fixes");
            // The comment and the "Fixes" wrapper element are written even when the collection is
            // empty.
            XmlElement flElement = XmlHelper.AddElement (fpElement, "Fixes", null);

            foreach (Fix f in this) {
                f.AppendXml (flElement);
            }
        }
    }
}
