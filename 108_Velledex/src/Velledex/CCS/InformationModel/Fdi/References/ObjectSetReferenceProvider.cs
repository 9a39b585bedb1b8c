/*
 * Base class for providers that expose exactly one child object set under a fixed browse name,
 * with T as the node type of the target. The name given to the constructor is both the only name
 * TryGetReferenceInfo accepts and the browse name on the HasComponent reference that both methods
 * build.
 */
using System.Collections.Generic;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.InformationModel.Fdi.References
{
   public abstract class ObjectSetReferenceProvider<T> : IReferenceProvider
       where T : BaseNode
   {
      #region Private Members

      /// <summary>
      /// Browse name of object set
      /// </summary>
      private readonly string objectSetName;
      #endregion

      #region Ctor

      /// <summary>
      /// The objectSetType argument is stored as the browse name, not as a type.
      /// </summary>
      protected ObjectSetReferenceProvider(string objectSetType)
      {
         objectSetName = objectSetType;
      }
      #endregion

      #region Public Methods

      public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext,
            out ReferenceInfo referenceInfo)
      {
         Status status;
         referenceInfo = null;
         // The comparison is ordinal and case-sensitive; any other name gives BrowseNameInvalid
         // and a null reference.
         if (targetBrowseName == objectSetName)
         {
            referenceInfo = new ReferenceInfo(new HasComponent(), new NodeInfo(typeof(T),
                  objectSetName, new BaseObjectType()));
            status = new Status(null, default(StatusType), true);
         }
         else
         {
            status = new Status(StatusCodes.InformationModelStatus.BrowseNameInvalid, default(StatusType), false);
         }
         return status;
      }

      /// <summary>
      /// Always builds the single reference, then returns it only if the filter accepts it, so the
      /// list holds zero or one entry.
      /// </summary>
      public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
      {
         List<ReferenceInfo> refInfos = new List<ReferenceInfo>();

         ReferenceInfo refInfo = new ReferenceInfo(new HasComponent(), new NodeInfo(typeof(T),
               objectSetName, new BaseObjectType()));

         if (filter.Validate(refInfo))
         {
            refInfos.Add(refInfo);
         }
         return refInfos;
      }
      #endregion
   }

}
