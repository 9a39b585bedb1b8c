/*
 * Reads one "GetBookmark" attribute for a node and returns it inside an async result that is
 * already complete. BeginReadAttributes builds a node context, then asks the element writer
 * registered for the node's generator type to write the node's configuration reference into a new
 * layout root. The root's string form becomes the attribute value. Failures become unsuccessful
 * read results and are logged instead of thrown. Callers pass the returned object to
 * EndReadAttributes, which only unwraps the stored list.
 */
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;

public class BookmarkAttributeProvider2 : IAttributeProvider
{
   private readonly IElementWriterProvider elementWriterProvider;
   private readonly ILogger logger;

   public BookmarkAttributeProvider2(IElementWriterProvider elementWriterProvider, Velledex.CCS.Common.Logging.Interfaces.ILogger logger)
   {
      this.elementWriterProvider = elementWriterProvider;
      this.logger = logger;
   }

   public System.IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
   {
      var results = new List<AttributeReadResult>();
      // The requested names are passed on together with the supported list, but whatever was
      // requested, this method produces only a GetBookmark result.
      AttributeProviderHandler.VisitAttributeNames(
         internalReadSpecifier.AttributeNames,
         internalReadSpecifier.Node,
         supportedAttributes);
      // These casts run outside the try, so a node that is not an IUidSourceNode or a
      // ConfigNodeAdapter throws InvalidCastException to the caller instead of giving a failed
      // result.
      var node = (IUidSourceNode)internalReadSpecifier.Node;
      var context = new NodeContext((ConfigNodeAdapter)node, internalReadSpecifier.CallContext, internalReadSpecifier.Protocol);
      try
      {
         results.Add(
            new AttributeReadResult
            {
               AttributeName = "GetBookmark",
               AttributeValue = CreateBookmark(node, context),
               Status = new Velledex.CCS.Common.Status.Status(null, StatusType.Good, isSuccessful: true)
            });
      }
      catch (StatusException exception)
      {
         // The read is marked unsuccessful while StatusType stays Good, and the exception's own
         // status is kept as the inner cause.
         results.Add(
            new AttributeReadResult
            {
               AttributeName = "GetBookmark",
               AttributeValue = null,
               Status = new Velledex.CCS.Common.Status.Status(
                              StatusCodes.InformationModelStatus.UserInterfaceDefinitionInternalError,
                              StatusType.Good,
                              exception.Status,
                              isSuccessful: false)
            });
         var entry = new Velledex.CCS.Common.Logging.Interfaces.LogEntry("Status Exception generating User Interface Definition.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
         ((IDictionary<string, object>)entry.ExtendedProperties).Add("Exception", exception);
         this.logger.Log(entry);
      }
      catch (Exception exception)
      {
         // Any other exception, including a failed cast inside CreateBookmark, gets the same error
         // code but no inner status.
         results.Add(
            new AttributeReadResult
            {
               AttributeName = "GetBookmark",
               AttributeValue = null,
               Status = new Velledex.CCS.Common.Status.Status(
                              StatusCodes.InformationModelStatus.UserInterfaceDefinitionInternalError,
                              StatusType.Good,
                              isSuccessful: false)
            });
         var entry = new Velledex.CCS.Common.Logging.Interfaces.LogEntry("Exception generating User Interface Definition.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
         ((IDictionary<string, object>)entry.ExtendedProperties).Add("Exception", exception);
         this.logger.Log(entry);
      }
      // The read has already finished here, so the result is completed at once and the caller's
      // callback is handed the finished list.
      var result = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
      result.SetAsCompleted(results, null, true);
      return result;
   }

   public System.Collections.Generic.IEnumerable<Velledex.CCS.InformationModel.Data.AttributeReadResult> EndReadAttributes(System.IAsyncResult asyncResult)
   {
      // The cast throws if asyncResult did not come from BeginReadAttributes.
      return ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
   }
   //
   // Summary:
   // Gets the list of readable attributes for the given node.
   //
   // Returns:
   // An enumerable containing the names of the readable attributes.
   public System.Collections.Generic.IEnumerable<string> GetReadableAttributes()
   {
      return supportedAttributes;
   }

   /// <summary>
   /// This one list supplies both the readable and the writable attribute names.
   /// </summary>
   private readonly List<string> supportedAttributes = new System.Collections.Generic.List<string>() { "GetBookmark" };

   private string CreateBookmark(IUidSourceNode node, NodeContext context)
   {
      // The writer registered for the node's generator type must implement IElementRefUpdater, or
      // this cast throws and the general catch in BeginReadAttributes reports it.
      var updater = (IElementRefUpdater)elementWriterProvider.GetElementWriter(node.GeneratorType);
      var root = UidLayoutFactory.CreateRoot();
      var readInfo = new AttributeReadInfo();
      // The node must also be an IConfigurationReferenceNode; readInfo is filled by reference but
      // is not used afterwards.
      updater.UpdateElementReference(node, root, ((IConfigurationReferenceNode)node).ConfigurationReference, context, ref readInfo);
      return root.ToString();
   }

   public System.Collections.Generic.IEnumerable<string> GetWritableAttributes()
   {
      return supportedAttributes;
   }
}
