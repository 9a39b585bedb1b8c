/*
 * Hands out HasComponent references to HistoricDeviceNode targets for any requested browse name
 * and uses that name as the SystemId. TryGetReferenceInfo creates each reference the first time
 * its name is asked for and keeps it in a per-instance cache. GetAllReferenceInfos then lists only
 * that cache, so a full browse shows just the names already looked up on this instance.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.Common.Status;

public class HistoricReferenceProvider : IReferenceProvider
{
   #region Private Members

   /// <summary>
   /// Keyed by browse name; it gains an entry for each distinct name requested, and no shown code
   /// removes one.
   /// </summary>
   private readonly Dictionary<string, ReferenceInfo> referenceCache;

   #endregion

   #region Ctor

   public HistoricReferenceProvider()
   {
      referenceCache = new Dictionary<string, ReferenceInfo>();
   }
   #endregion

   #region Public Methods

   public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
   {
      // No name is ever rejected. For example, asking for "abc" creates and caches a node whose
      // SystemId is new SystemId("abc"), and later calls return that same instance.
      if (referenceCache.ContainsKey(targetBrowseName))
      {
         validRefInfo = referenceCache[targetBrowseName];
         return new Status(null, default(StatusType), true);
      }
      else
      {
         var refInfo = new ReferenceInfo(new HasComponent(),
                new NodeInfo(typeof(HistoricDeviceNode), targetBrowseName, new HistoricType(),
                      new Dictionary<string, object>() { { "SystemId", new SystemId(targetBrowseName) } }));
         referenceCache.Add(targetBrowseName, refInfo);
         validRefInfo = refInfo;
         return new Status(null, default(StatusType), true);
      }
   }

   /// <summary>
   /// The source node is ignored, and the order of results follows the dictionary's enumeration.
   /// </summary>
   public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
   {
      List<ReferenceInfo> refInfos = new List<ReferenceInfo>();
      foreach (var refInfo in referenceCache.Values)
      {
         if (filter.Validate(refInfo))
         {
            refInfos.Add(refInfo);
         }
      }

      return refInfos;
   }
   #endregion
}
