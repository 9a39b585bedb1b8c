/*
 * Tree node of a host hierarchy that holds a host path and a string-keyed bag of extra values.
 * Child nodes are appended through AddItem and read back through Children in the order they were
 * added.
 */
using System.Collections.Generic;

namespace Velledex.CCS.Communication.Hsi.Hierarchy
{
    public class HierarchyItem
    {
        private readonly List<HierarchyItem> m_Children;

        public HierarchyItem()
        {
            m_Children = new List<HierarchyItem>();
            AdditionalInformation = new Dictionary<string, object>();
        }
        
        public string HostPath { get; set; }

        public Dictionary<string, object> AdditionalInformation { get; set; }

        public IEnumerable<HierarchyItem> Children
        {
            get { return m_Children; }
        }

        public void AddItem(HierarchyItem item)
        {
            m_Children.Add(item);
        }

        public T GetAdditionalInformation<T>(string key)
        {
            // The dictionary indexer throws KeyNotFoundException for a missing key, and the
            // unboxing cast throws InvalidCastException when the stored type differs, e.g. an int
            // stored and read as long.
            return (T)AdditionalInformation[key];
        }
    }
}
