/*
 * Read-only wrappers expose a described list of references, and a list of such vectors, through
 * uint-indexed accessors.
 */
using System.Collections.Generic;
using System.Linq;

namespace Velledex.CCS.Configuration.EddWrapper.Interop
{
    public class WrapperVectorClass : IWrapperVector, WrapperVector
    {
        private readonly IReadOnlyList<WrapperReference> _refs;

        public uint ItemCount => (uint)_refs.Count;

        public string Description { get; private set; }

        internal WrapperVectorClass(string description, IReadOnlyList<WrapperReference> refs)
        {
            Description = description;
            _refs = refs;
        }

        public WrapperReference GetVectorItem(uint Index)
        {
            // Casting a uint above int.MaxValue gives a negative int, so such indices are rejected
            // here. An index at or past the count is rejected by ElementAt with the same exception
            // type.
            if ((int)Index < 0)
                throw new System.ArgumentOutOfRangeException(nameof(Index));

            return _refs.ElementAt((int)Index);
        }
    }

    public class WrapperVectorsClass : WrapperVectors, IWrapperVectors
    {
        private readonly IReadOnlyList<WrapperVector> _vectors;

        public uint VectorCount => (uint)_vectors.Count;

        internal WrapperVectorsClass(IReadOnlyList<WrapperVector> vectors)
        {
            _vectors = vectors;
        }

        public WrapperVector GetVector(uint Index)
        {
            // The same bounds rule as GetVectorItem applies: large uints fail the cast check, and
            // indices past the end fail in ElementAt.
            if ((int)Index < 0)
                throw new System.ArgumentOutOfRangeException(nameof(Index));

            return _vectors.ElementAt((int)Index);
        }
    }
}
