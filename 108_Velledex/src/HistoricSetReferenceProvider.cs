/*
 * Exposes the single "HistoricSet" child as a HistoricSetNode through ObjectSetReferenceProvider.
 */
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi.References;

public class HistoricSetReferenceProvider : ObjectSetReferenceProvider<HistoricSetNode>
{
   #region Ctor

   public HistoricSetReferenceProvider() : base("HistoricSet")
   {
   }
   #endregion
}
