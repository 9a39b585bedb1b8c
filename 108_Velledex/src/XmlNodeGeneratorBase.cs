/*
 * Shared base for generators that fill an item's appSpecificItem element. Attributes are read
 * synchronously through the node's configuration manager, then turned into child elements by
 * per-name converters, or into status elements when a read fails. Visibility and Validity children
 * are read back as booleans, and for Menu and Table elements a false Visibility forces Validity to
 * false. AddNodeIdAttribute registers an access-key reference with the reference store and writes
 * the resolved target's NodeId onto the item.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;

public abstract class XmlNodeGeneratorBase
{
  private readonly IStatusXmlFactory _statusXmlFactory;
  private readonly IProviderLookup _attributeUidGeneratorFinder;
  private readonly ILogger _logger;
  private readonly IReferenceStore _uidContext;
  private readonly IValidityRule _validityRule;

  protected XmlNodeGeneratorBase(IStatusXmlFactory statusXmlFactory,
                                 IProviderLookup attributeUidGeneratorFinder,
                                 IValidityRule validityRule,
                                 ILogger logger,
                                 IReferenceStore uidContext)
  {
    _statusXmlFactory = statusXmlFactory;
    _attributeUidGeneratorFinder = attributeUidGeneratorFinder;
    _logger = logger;
    _uidContext = uidContext;
    _validityRule = validityRule;
  }

  /// <summary>
  /// The keys of attributeNameMap choose which attributes are read. Each value serves both as the
  /// element name for a failed attribute and as the key for finding its converter. A result whose
  /// attribute name is not a key throws KeyNotFoundException.
  /// </summary>
  protected void AddAttributeElements(
    IDictionary<AttributeNameEnum, string> attributeNameMap,
    NodeContext nodeContext,
    Reference reference,
    ref XElement appSpecificItem,
    ref AttributeReadInfo attributeReadInfo)
  {
    List<AttributeSpecifier> attributeSpecifiers = new List<AttributeSpecifier>();

    foreach(AttributeNameEnum attributeName in attributeNameMap.Keys)
    {
      attributeSpecifiers.Add(new AttributeSpecifier(attributeName));
    }

    // The configuration manager and the workspace handle both come from the node, so
    // nodeContext.UidNode must implement IConfigurationNode or the cast throws.
    GetAttributesResult getAttributesResult =
      ConfigurationSynchronousWrapper.GetAttributes(
        ((IConfigurationNode)nodeContext.UidNode)
          .ConfigurationManager,
        reference,
        ((IConfigurationNode)nodeContext.UidNode)
          .WorkspaceHandle, attributeSpecifiers,
        nodeContext.CallContext);

    if(getAttributesResult.Status.IsSuccessful)
    {
      foreach(AttributeResult attributeResult in getAttributesResult.AttributeResults)
      {
        XElement newElement;

        if(attributeResult.Status.IsSuccessful)
        {
          // A successful value with no registered converter adds no element; the miss is only
          // logged as an error.
          if(_attributeUidGeneratorFinder.TryGetProvider(attributeNameMap[attributeResult.AttributeName],
                                                         out IXmlConverter attributeUidGenerator))
          {
            newElement = attributeUidGenerator.Convert(attributeResult.Value);
            appSpecificItem.Add(newElement);
          }
          else
          {
            Status status =
              new Status(StatusCodes.InformationModelStatus.NotSet, StatusType.Client, attributeResult.Status, false);

            LogEntry log =
              new LogEntry($"Attribute UID generator not found for {attributeResult.AttributeName} attribute", new List < String > {"General", "Information Model"}, null, TraceEventType.Error);

            log.ExtendedProperties.Add("Node", nodeContext.UidNode);
            log.ExtendedProperties.Add("AttributeName", attributeResult.AttributeName);
            log.ExtendedProperties.Add("AttributeValue", attributeResult.Value);
            log.ExtendedProperties.Add("Status", status);

            _logger.Log(log);
          }
        }
        else
        {
          // A failed read still produces an empty element under the mapped name, so the status
          // that AddStatus attaches sits where the value would have been.
          newElement = new XElement(attributeNameMap[attributeResult.AttributeName]);
          appSpecificItem.Add(newElement);
          _statusXmlFactory.AddStatus(newElement, "AttributeStatus", attributeResult.Status);
        }

        attributeReadInfo.Add(new AttributeFailure(attributeResult.AttributeName, reference.Identifier));
      }
    }
    else
    {
      // When the overall read fails, successful individual results add no element; only failed
      // ones are written as status elements.
      foreach(AttributeResult attributeResult in getAttributesResult.AttributeResults)
      {
        if(!attributeResult.Status.IsSuccessful)
        {
          XElement newElement = new XElement(attributeNameMap[attributeResult.AttributeName]);
          appSpecificItem.Add(newElement);
          _statusXmlFactory.AddStatus(newElement, "AttributeStatus", attributeResult.Status);
        }

        attributeReadInfo.Add(new AttributeFailure(attributeResult.AttributeName, reference.Identifier));
      }
    }
  }

  /// <summary>
  /// Returns false only when the validity rule rejects invalid items for this DdItem and
  /// appSpecificItem has a Validity element with no child elements whose text parses as false, e.g.
  /// &lt;Validity&gt;false&lt;/Validity&gt;. A missing Validity element, or one that holds child
  /// elements, yields true.
  /// </summary>
  protected Boolean IsValidityEnabled(XElement appSpecificItem, DdItem ddItem)
  {
    Boolean returnValue = true;

    try
    {
      if(!_validityRule.ShouldAddInvalidItems(ddItem))
      {
        XElement retrievedValidityElement = appSpecificItem.Element("Validity");

        if(retrievedValidityElement != null)
        {
          // SingleOrDefault throws when there are two or more child elements; that also ends in
          // the catch below and a true result.
          if(retrievedValidityElement.Elements().SingleOrDefault() == null)
          {
            // Boolean.Parse accepts only true or false, ignoring case and surrounding whitespace.
            // Any other text throws FormatException, which is logged below and leaves the result
            // true.
            if(!Boolean.Parse(retrievedValidityElement.Value))
            {
              returnValue = false;
            }
          }
        }
      }
    }
    catch(Exception ex)
    {
      LogEntry log = new LogEntry("Unhandled exception occurred while while checking if should add UID element.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
      log.ExtendedProperties.Add("Exception", ex);

      _logger.Log(log);
    }

    return returnValue;
  }

  /// <summary>
  /// Parses the Visibility element the same way IsValidityEnabled parses Validity, but without
  /// consulting the validity rule; ddItem is not used.
  /// </summary>
  protected Boolean IsVisible(XElement appSpecificItem, DdItem ddItem)
  {
    Boolean returnValue = true;

    try
    {
      XElement retrievedVisibilityElement = appSpecificItem.Element("Visibility");

      if(retrievedVisibilityElement != null)
      {
        if(retrievedVisibilityElement.Elements().SingleOrDefault() == null)
        {
          if(!Boolean.Parse(retrievedVisibilityElement.Value))
          {
            returnValue = false;
          }
        }
      }
    }
    catch(Exception ex)
    {
      LogEntry log = new LogEntry("Unhandled exception occurred while while checking if should add UID element.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
      log.ExtendedProperties.Add("Exception", ex);

      _logger.Log(log);
    }

    return returnValue;
  }

  protected void ProcessElement(XElement element,
                                IDictionary<AttributeNameEnum, string> attributeNameMap,
                                Reference reference,
                                NodeContext nodeContext,
                                AttributeReadInfo attributeReadInfo,
                                XElement appSpecificItem)
  {
    // Only Menu and Table elements are handled; any other element name returns without reading
    // attributes.
    if(element.Name == "Menu" || element.Name == "Table")
    {
      AddAttributeElements(attributeNameMap,
                           nodeContext,
                           reference,
                           ref appSpecificItem,
                           ref attributeReadInfo);

      // Visibility is checked after the attributes are added, so any Visibility element that
      // AddAttributeElements just wrote is taken into account.
      if(!IsVisible(appSpecificItem, reference.DdItem))
      {
        XElement retrievedValidityElement = appSpecificItem.Element("Validity");

        if(retrievedValidityElement != null)
        {
          // Setting Value replaces the element's content, including any child status elements,
          // with the text false. A later IsValidityEnabled call on this item then returns false
          // unless the validity rule allows invalid items.
          retrievedValidityElement.Value = "false";
        }

        LogEntry log = new LogEntry("Resetting Validity to false due to Visibility being false within a Menu or Table.", new List<string> { "General", "Information Model" }, null, TraceEventType.Information);
        _logger.Log(log);
      }
    }
  }

  protected virtual void AddNodeIdAttribute(Reference reference,
                                            NodeContext nodeContext,
                                            ref XElement appSpecificItem)
  {
    // The identifier must implement IFilterableDdAttributeAccessIdentifier, or the cast throws;
    // the key drops any index.
    string attributeAccessKey = ((IFilterableDdAttributeAccessIdentifier)reference.Identifier).GetAttributeAccessKeyWithoutIndexAsString();
    AccessKeyReference command = new AccessKeyReference(attributeAccessKey, reference);
    _uidContext.AddReference((INode)nodeContext.UidNode, command);

    // The reference is registered under this key before GetReference is called with the same key
    // and the node's call context; the NodeId of its target is written as a string attribute.
    NodeId nodeId = ((INode)nodeContext.UidNode).GetReference(attributeAccessKey, nodeContext.CallContext).Target.NodeId;
    appSpecificItem.SetAttributeValue("NodeId", nodeId.ToString());
  }
}
