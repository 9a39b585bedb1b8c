/*
 * Writes Group resources by delegating entirely to ResourceFileBuilder, which receives
 * UidType.Group, the name "Group" and every injected service; this class only supplies the
 * matching state key "Group".
 */
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;

/// <summary>
/// Class GroupResourceWriter.
/// </summary>
public class GroupResourceWriter : ResourceFileBuilder, IStateWriter, IXmlTransformer
{
    public GroupResourceWriter(IStatusXmlFactory statusXmlFactory, IStateWriterLookup stateWriterLookup, IReferenceStore uidContext, ISubUidRules subUidRules, ILogger logger)
        : base(UidType.Group, "Group", statusXmlFactory, stateWriterLookup, uidContext, subUidRules, logger)
    {
    }

    /// <summary>
    /// Gets the uid type.
    /// </summary>
    /// <returns>System.String.</returns>
    public string GetStateKey()
    {
        return "Group";
    }
}
