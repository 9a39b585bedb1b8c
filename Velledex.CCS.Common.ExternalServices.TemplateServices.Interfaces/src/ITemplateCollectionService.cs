using System.Collections.Generic;
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Common.ExternalServices.TemplateServices.Interfaces
{
    /// <summary>
    ///     The host's list of device templates; the information model shows one template node per id.
    /// </summary>
    public interface ITemplateCollectionService
    {
        /// <summary>
        ///     Gets the system ids of all templates the host keeps.
        /// </summary>
        IEnumerable<SystemId> GetAllTemplates();
    }
}
