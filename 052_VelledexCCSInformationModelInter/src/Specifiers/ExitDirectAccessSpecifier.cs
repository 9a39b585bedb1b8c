using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;


namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    /// <summary>
    ///     Specifier for performing a Exit Direct Access operation.
    /// </summary>
    public class ExitDirectAccessSpecifier : DirectAccessSpecifier
    {
        /// <summary>
        /// Indicates whether the cache should be invalidated so that it can be subsequently updated.
        /// </summary>
        public bool InvalidateCache { get; private set; }

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="nodeId">The node id of the information model node when combined with
        /// the relative path, can find a specific data item in the data model</param>
        /// <param name="relativePath">The relative path when combined with the node id, can
        /// find a specific data item in the data model.</param>
        /// <param name="callContext">The context for the request</param>
        /// <param name="invalidateCache">indicates whether the cache should be invalidated</param>
        /// <param name="systemId">The id of the request</param>
        public ExitDirectAccessSpecifier(NodeId nodeId,
            string relativePath,
            CallContext callContext,
            bool invalidateCache,SystemId systemId)
            : base(nodeId, relativePath, callContext, systemId)
        {
            // Only the flag is stored here. Node, path, context and id are passed unchanged to
            // DirectAccessSpecifier, and any checks on them happen there. The flag is kept as
            // given and is never derived from the other inputs.
            InvalidateCache = invalidateCache;
        }
    }
}
