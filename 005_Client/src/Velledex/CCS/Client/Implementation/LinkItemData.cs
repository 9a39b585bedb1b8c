using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Client.Implementation
{
    /// <summary>
    /// The UID object of a "Link" record: the element the link points at, converted once.
    /// </summary>
    public class LinkItemData : ResultUidBase
    {
        private readonly object target;

        /// <summary>
        /// Converts the link's target record with the given converter.
        /// </summary>
        public LinkItemData(LinkT link, IUidResultConverter converter, IModelContext modelContext, SystemId systemId) : base(converter)
        {
            target = converter.ConvertFromFunc(() => link.Item, modelContext, systemId);
        }

        /// <summary>The UID object of the link's target, or the failure that stood in its place.</summary>
        public SingleResult<IUidBase> GetUid()
        {
            return GetResultConverter().ConvertToSingleResult<IUidBase>(target);
        }
    }
}
