/*
 * Exposes the single "DeviceSet" child as a DeviceSetNode through ObjectSetReferenceProvider's
 * fixed-name lookup.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi.References;

public class DeviceSetReferenceProvider : ObjectSetReferenceProvider<DeviceSetNode>
{
   #region Ctor

   public DeviceSetReferenceProvider() : base("DeviceSet")
   {
   }
   #endregion
}
