/*
 * Specialises the view reference provider for historic views under the name "Historic" and passes
 * the unsolicited UI device action manager on to the base class.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Implementation.Actions;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.Common.Data.View;

public class HistoricViewReferenceProvider : ViewReferenceProvider<HistoricViewNode>
{
    #region Ctor

    public HistoricViewReferenceProvider(IUnsolicitedUiDeviceActionManager unsolicitedDeviceActionManager) : base("Historic", unsolicitedDeviceActionManager)
    {
    }
    #endregion

    #region Protected Methods
    /// <summary>
    /// Returns a new HistoryView for the given system on every call; this override stores nothing.
    /// </summary>
    protected override IView CreateView(SystemId systemId)
    {
        return new HistoryView(systemId);
    }

    #endregion
}
