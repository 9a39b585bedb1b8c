/*
 * Holds an index with a description and help text, all set once by the constructor and read-only
 * to outside code afterward.
 */
using System;

namespace Velledex.CCS.Common.Data
{
    public class IndexedReferenceArrayDescription
    {
        public uint Index { get; private set; }

        public string Description { get; private set; }

        public string Help { get; private set; }

        public IndexedReferenceArrayDescription(uint index, string description, string help)
        {
            Index = index;
            Description = description;
            Help = help;
        }
    }
}
