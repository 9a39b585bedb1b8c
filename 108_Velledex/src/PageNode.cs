/*
 * Specializes ResourceFileBuilder for pages by passing UidType.Page and the name "Page" to the
 * base constructor, while reporting "Display", not "Page", as its state key.
 */
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;

public class PageNode : ResourceFileBuilder, IStateWriter, IXmlTransformer
{
    public string GetStateKey()
    {
        return "Display";
    }

    public PageNode(IStatusXmlFactory statusXmlFactory, IStateWriterLookup stateWriterLookup, IReferenceStore uidContext,
                    ISubUidRules subUidRules, ILogger logger)
        : base(UidType.Page, "Page",
               statusXmlFactory, stateWriterLookup, uidContext, subUidRules, logger)
    {
    }
}
