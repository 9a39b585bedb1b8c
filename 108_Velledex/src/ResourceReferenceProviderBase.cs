/*
 * Generic base for resource reference providers: it stores the IReferenceStore given by each
 * subclass and requires every subclass to turn one BookmarkEntry-derived item plus its
 * ConfigurationNode3 into a ReferenceInfo.
 */
using Velledex.CCS.InformationModel.Data;

public abstract partial class ResourceReferenceProviderBase<TEntry> where TEntry : BookmarkEntry
{
    private readonly IReferenceStore uidContext;

    #region Constructor
    protected ResourceReferenceProviderBase(IReferenceStore uidContext)
    {
        this.uidContext = uidContext;
    }
    #endregion

    #region Base Overridable
    protected abstract ReferenceInfo BuildReferenceInfo(TEntry collection, ConfigurationNode3 sourceNode);
    #endregion Base Overridable
}
