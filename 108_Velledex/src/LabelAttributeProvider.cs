/*
 * Answers a read of the single "Label" attribute with a Good status and a null value, inside an
 * async result that is completed before it is returned. A null, empty or different attribute name
 * throws ArgumentException instead of producing a status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.Common.Async;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.Common.Status;

public class LabelAttributeProvider : IAttributeProvider
{
   public IEnumerable<string> GetReadableAttributes()
   {
      return new List<string>() { "Label" };
   }

   public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
   {
      var results = new List<AttributeReadResult>();
      // Single throws InvalidOperationException when the specifier holds zero names or more than
      // one.
      var name = internalReadSpecifier.AttributeNames.Single();
      if (string.IsNullOrEmpty(name))
      {
         throw new ArgumentException("Attribute can not be null or empty");
      }

      if (name != "Label")
      {
         throw new ArgumentException(string.Format("Attribute {0} does exists for the DefaultBlockMenu attribute provider for node {1}", name, internalReadSpecifier.Node.NodeId));
      }

      var attributeReadResult = new AttributeReadResult
      {
         AttributeName = name,
         Status = new Status(StatusCodes.CommonStatus.Good, StatusType.Standard, false),
         AttributeValue = null
      };
      results.Add(attributeReadResult);

      var asyncResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
      asyncResult.SetAsCompleted(results, null, true);
      return asyncResult;
   }

   public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
   {
      // Only the result object created by BeginReadAttributes can be passed here; any other
      // IAsyncResult fails the cast.
      return ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
   }
}
