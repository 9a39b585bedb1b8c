/*
 * Declares a set reference provider for UnitRelationSetNode; all behaviour comes from the generic
 * base class.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.InformationModel.Framework.Common;


public class UnitRelationSetReferenceProvider : SetReferenceProvider<UnitRelationSetNode>
{
    /// <summary>
    /// Every instance passes the fixed name "UnitRelationSet" to the base constructor.
    /// </summary>
    public UnitRelationSetReferenceProvider() : base("UnitRelationSet")
    {
    }
}
