using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.ExternalServices.PackageServices.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;

  /// <summary>
  /// Attribute provider of resource image nodes
  /// </summary>
  /// <seealso cref="IAttributeProvider" />
  public class ResourceImageAttributeProvider : IAttributeProvider, ISubscriptionProvider
  {
    /// <summary>
    /// The resource file service
    /// </summary>
    private readonly IResourceFileService _resourceFileService;

    /// <summary>
    /// The readable attributes
    /// </summary>
    private readonly List<string> _readableAttributes = new List<string>();

    /// <summary>
    /// Initializes a new instance of the <see cref="ResourceImageAttributeProvider" /> class.
    /// </summary>
    /// <param name="resourceFileService">The resource file service.</param>
    public ResourceImageAttributeProvider(IResourceFileService resourceFileService)
    {
        _resourceFileService = resourceFileService;
        _readableAttributes.Add("ImagePath");
        _readableAttributes.Add("ImageData");
        _readableAttributes.Add("Label");
        _readableAttributes.Add("Help");
        _readableAttributes.Add("Validity");
        _readableAttributes.Add("Visibility");
    }

    /// <summary>
    /// Gets the attributes that can be read by <see cref="!:System.IO.BeginRead" />.
    /// </summary>
    /// <returns>
    /// Readable attributes
    /// </returns>
    public IEnumerable<string> GetReadableAttributes()
    {
      return _readableAttributes;
    }

    /// <summary>
    /// Begin read attributes as an asynchronous operation.
    /// </summary>
    /// <param name="internalReadSpecifier">The specifier.</param>
    /// <param name="callback">The callback.</param>
    /// <param name="state">The state.</param>
    public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
    {
      // The names are checked against the readable list first, so an unknown name may be rejected
      // here before the switch's default case is ever reached.
      AttributeProviderHandler.VisitAttributeNames(internalReadSpecifier.AttributeNames, internalReadSpecifier.Node, _readableAttributes);
      // The cast assumes the node is a ResourceImageNode; any other node type throws
      // InvalidCastException here, not the StatusException that subscribe and write throw.
      ResourceImageNode imageNode = (ResourceImageNode)internalReadSpecifier.Node;

      // One result is added per requested name and in the same order, so a duplicated name gives a
      // duplicated result.
      List<AttributeReadResult> readData = new List<AttributeReadResult>();
      foreach (var attributeName in internalReadSpecifier.AttributeNames)
      {
        switch (attributeName)
          {
              case "ImagePath":
              {
                          readData.Add(new AttributeReadResult { AttributeName = attributeName, AttributeValue = imageNode.ResourceImagePath, Status = new Status(null, StatusType.None, true) });
                  break;
              }
              case "ImageData":
                  {
                      // This is the only case that calls the resource file service, so a failed
                      // image lookup affects only the ImageData entry.
                      readData.Add(GetImageData(imageNode));
                      break;
                  }
              case "Label":
              case "Help":
              {
                      // A resource image carries no label or help text, so both read with no value.
                      readData.Add(new AttributeReadResult { AttributeName = attributeName, Status = new Status(null, StatusType.None, true) });
                      break;
              }
              case "Validity":
              {
                      // Validity and Visibility are constant true for images and never consult the
                      // node.
                      readData.Add(new AttributeReadResult { AttributeName = attributeName, AttributeValue = true , Status = new Status(null, StatusType.None, true)});
                      break;
              }
              case "Visibility":
              {
                      readData.Add(new AttributeReadResult { AttributeName = attributeName, AttributeValue = true, Status = new Status(null, StatusType.None, true) });
                      break;
              }
              default:
              {
                      readData.Add(new AttributeReadResult { AttributeName = attributeName, Status = new Status(CommonStatus.BadAttributeUnknown) });
                      break;
              }
        }
      }

      AsyncResult<IEnumerable<AttributeReadResult>> retVal = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
      // The operation completes synchronously, so the callback runs on the caller's thread before
      // this method returns.
      retVal.SetAsCompleted(readData, null, true);
      return retVal;

    }

    /// <summary>
    /// Gets the image data.
    /// </summary>
    /// <param name="imageNode">The image node.</param>
    /// <returns>AttributeReadResult.</returns>
    private AttributeReadResult GetImageData(ResourceImageNode imageNode)
    {
        AttributeReadResult attributeReadResult = new AttributeReadResult { AttributeName = "ImageData" };
        GetResourceImageResult resourceImageResult = _resourceFileService.GetResourceImageData(imageNode.SystemId, imageNode.ResourceImagePath);
        // The service status is passed through unchanged, even on failure; the value is set only
        // on success and is otherwise left unset.
        attributeReadResult.Status = resourceImageResult.Status;
        if (resourceImageResult.Status.IsSuccessful)
        {
            attributeReadResult.AttributeValue = resourceImageResult.ImageData;
        }
        return attributeReadResult;
    }

    /// <summary>
    /// End read attributes as an asynchronous operation.
    /// </summary>
    /// <param name="asyncResult">The async result returned by the BeginReadAttributes call.</param>
    public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
    {
      return ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
    }

    /// <summary>
    /// Gets the attributes of this instance that are writable.
    /// </summary>
    /// <returns>
    /// List of attribute Names
    /// </returns>
    public IEnumerable<string> GetSubscribableAttributes()
    {
      // The subscribable list is the same list object as the readable one, so every readable attribute
      // passes the existence check in BeginUnsubscribe, even though the request is then denied.
      return _readableAttributes;
    }

    /// <summary>
    /// Begins a subscription; subscriptions to resource images are not supported.
    /// </summary>
    /// <param name="node">The node.</param>
    /// <param name="request">The subscribe request.</param>
    /// <param name="callback">The callback.</param>
    /// <param name="state">The state.</param>
    /// <exception cref="StatusException">Resource Image Attribute provider must be attached to a ResourceImageNode.</exception>
    public IAsyncResult BeginSubscribe(INode node, NodeConfiguration request, AsyncCallback callback, object state)
    {
      // The attribute check runs before the node type check, so an unknown attribute is reported
      // even when the node is of the wrong type.
      AttributeProviderHandler.CheckAttributeExists(request.GetNodeAttribute(), node, _readableAttributes);
      if (!(node is ResourceImageNode))
      {
        throw new StatusException(new Status(InformationModelStatus.Failure), "Resource Image Attribute provider must be attached to a ResourceImageNode.");
      }
      AsyncResult<StatusEntry> retVal = new AsyncResult<StatusEntry>(callback, state);
      StatusEntry subscribeResult = new StatusEntry();
      // A supported node with a known attribute still completes with NotSupported rather than an
      // exception.
      subscribeResult.SetStatus(new Status(CommonStatus.NotSupported));
      retVal.SetAsCompleted(subscribeResult, null, true);
      return retVal;
    }

    /// <summary>
    /// Ends the subscription.
    /// </summary>
    /// <param name="asyncResult">The result.</param>
    /// <returns>The subscribe result.</returns>
    public StatusEntry EndSubscribe(IAsyncResult asyncResult)
    {
        return ((AsyncResult<StatusEntry>)asyncResult).EndInvoke();
    }

    /// <summary>
    /// Begin unsubscribe as an asynchronous operation; resource images have no subscriptions, so it is denied.
    /// </summary>
    /// <param name="node">The node.</param>
    /// <param name="attributeName">The attribute name.</param>
    /// <param name="request">The subscription state.</param>
    /// <param name="callContext">The call context.</param>
    /// <param name="callback">The callback.</param>
    /// <param name="state">The state.</param>
    /// <exception cref="StatusException">Resource Image Attribute provider must be attached to a ResourceImageNode.</exception>
    public IAsyncResult BeginUnsubscribe(INode node, string attributeName, OperationState request, CallContext callContext, AsyncCallback callback, object state)
    {
      AttributeProviderHandler.CheckAttributeExists(attributeName, node, _readableAttributes);
      if (!(node is ResourceImageNode))
      {
        throw new StatusException(new Status(InformationModelStatus.Failure), "Resource Image Attribute provider must be attached to a ResourceImageNode.");
      }
      AsyncResult<StatusHolder> retVal = new AsyncResult<StatusHolder>(callback, state);
      StatusHolder unsubscribeResult = new StatusHolder();
      // Every request that passes the checks is completed with AccessDenied; the payload is never
      // read.
      unsubscribeResult.SetStatus(new Status(CommonStatus.AccessDenied));
      retVal.SetAsCompleted(unsubscribeResult, null, true);
      return retVal;
    }

        /// <summary>
        /// End unsubscribe as an asynchronous operation.
        /// </summary>
        /// <param name="asyncResult">The result.</param>
        /// <returns>
        /// The unsubscribe result.
        /// </returns>
        public StatusHolder EndUnsubscribe(IAsyncResult asyncResult)
    {
        return ((AsyncResult<StatusHolder>)asyncResult).EndInvoke();
    }
  }
