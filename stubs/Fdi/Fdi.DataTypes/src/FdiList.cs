// Stand-in for Fdi.FdiList<T> (FDI host libraries, assembly Fdi.DataTypes): the list type every
// FDI service takes and returns.
using System.Collections.Generic;

namespace Fdi
{
    public class FdiList<T> : List<T>
    {
        public FdiList()
        {
        }

        public FdiList(IEnumerable<T> items) : base(items)
        {
        }
    }
}
