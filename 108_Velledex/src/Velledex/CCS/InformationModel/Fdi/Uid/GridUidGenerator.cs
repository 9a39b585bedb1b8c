/*
 * Builds the "Grid" XML element that describes a grid reference in a UID definition, through three
 * entry points: first-time writing, UI update and element-reference update. Each entry point
 * starts a fresh Grid element and writes its Validity attribute first. WriteElement and
 * UpdateElementReference stop there and attach nothing when IsValidityEnabled reports the grid
 * disabled, while UpdateUiElement skips that check. A full write adds the mapped attributes and a
 * Vectors child; each nested grid-type item goes into Vectors through whatever writer the factory
 * returns for it. A sub-UID write adds only help, label, visibility and a node id, and every path
 * that completes ends with the bookmark element from the UID attribute writer.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Uid
{
  public class GridUidGenerator :
    XmlNodeGeneratorBase, IElementWriter, IUiElementUpdater, IElementRefUpdater
  {
    #region Private Fields

    private readonly ISubUidRules _subUidRules;
    /// <summary>
    /// Maps the seven attribute kinds a full grid write emits to their element names. It is filled
    /// once in the constructor and shared by all three entry points, so editing it changes every
    /// path except the sub-UID branch, which passes its own three-entry map.
    /// </summary>
    private readonly IDictionary<AttributeNameEnum, string> _gridAttributeMapping = new Dictionary<AttributeNameEnum, string>();
    private readonly IDdElementWriterFactory _ddElementWriterFactory;
    private readonly IStatusXmlFactory _statusXmlFactory;
    private readonly IDdItemTypeFilter _ddItemTypeFilter;
    private readonly IUidAttributeWriter _uidAttributeWriter;
    private readonly ILogger _logger;

    #endregion Private Fields

    #region Constructor

    public GridUidGenerator(IDdElementWriterFactory ddElementWriterFactory, IProviderLookup providerLookup, ISubUidRules subUidRules, IStatusXmlFactory statusXmlFactory, IReferenceStore uidContext, IValidityRule validityRule, IDdItemTypeFilter ddItemTypeFilter, ILogger logger, IUidAttributeWriter uidAttributeWriter)
      : base(statusXmlFactory, providerLookup, validityRule, logger, uidContext)
    {
      _subUidRules = subUidRules;
      _ddElementWriterFactory = ddElementWriterFactory;
      _statusXmlFactory = statusXmlFactory;
      _ddItemTypeFilter = ddItemTypeFilter;
      _logger = logger;
      _uidAttributeWriter = uidAttributeWriter;

      _gridAttributeMapping.Add(AttributeNameEnum.Label, "Label");
      _gridAttributeMapping.Add(AttributeNameEnum.Help, "Help");
      _gridAttributeMapping.Add(AttributeNameEnum.Height, "Height");
      _gridAttributeMapping.Add(AttributeNameEnum.Width, "Width");
      _gridAttributeMapping.Add(AttributeNameEnum.Orientation, "Orientation");
      _gridAttributeMapping.Add(AttributeNameEnum.Handling, "Handling");
      _gridAttributeMapping.Add(AttributeNameEnum.Visibility, "Visibility");
    }

    #endregion Constructor

    #region Methods

    public void WriteElement(XElement nodeTypeTerminalNode, XElement uidDefinitionBuilder, Reference reference, NodeContext nodeContext, ref AttributeReadInfo readInfo)
    {
      var gridNodeTypeDefinitionElement = new XElement("Grid");
      // Validity is written before anything else because IsValidityEnabled below is given this
      // same element to inspect.
      AddAttributeElements(new Dictionary<AttributeNameEnum, string> { { AttributeNameEnum.Validity, "Validity" } }, nodeContext, reference, ref gridNodeTypeDefinitionElement, ref readInfo);

      ProcessElement(nodeTypeTerminalNode, _gridAttributeMapping, reference, nodeContext, readInfo, gridNodeTypeDefinitionElement);

      // A disabled grid returns before the element is added to uidDefinitionBuilder, so it leaves
      // no trace in the output, even though ProcessElement and the Validity lookup have already
      // run.
      if (!IsValidityEnabled(gridNodeTypeDefinitionElement, reference.DdItem))
      {
        return;
      }

      // In the sub-UID case the element is attached only after its attributes and NodeId are set.
      // In the full case it is attached first and filled afterwards, and the later content still
      // appears in the builder because an unparented XElement is added as the same object, not a
      // copy.
      if (_subUidRules.IsSubUid(UidType.Grid))
      {
        AddAttributeElements(
            new Dictionary<AttributeNameEnum, string>
            {
                      { AttributeNameEnum.Help, "Help"},
                      { AttributeNameEnum.Label, "Label"},
                      { AttributeNameEnum.Visibility, "Visibility"}
            }, nodeContext, reference, ref gridNodeTypeDefinitionElement, ref readInfo);
        AddNodeIdAttribute(reference, nodeContext, ref gridNodeTypeDefinitionElement);
        uidDefinitionBuilder.Add(gridNodeTypeDefinitionElement);
      }
      else
      {
        uidDefinitionBuilder.Add(gridNodeTypeDefinitionElement);
        AddAttributeElements(_gridAttributeMapping, nodeContext, reference, ref gridNodeTypeDefinitionElement, ref readInfo);
        AddNestedVectorStructure(reference, nodeContext, ref gridNodeTypeDefinitionElement, ref readInfo);
      }

      // Runs on both branches, so the bookmark comes after everything else this method adds.
      AddModificationAllowedElement(reference, ref gridNodeTypeDefinitionElement);
    }

    /// <summary>
    /// Reads the VECTORS children of the reference and writes them under a new Vectors child.
    /// Vectors is attached even when the lookup fails, and in that case it carries an
    /// AttributeStatus instead; readInfo records the VECTORS request only on success.
    /// </summary>
    private void AddNestedVectorStructure(Reference reference, NodeContext nodeContext, ref XElement gridNodeTypeDefinitionElement, ref AttributeReadInfo readInfo)
    {
      IEnumerable<Reference> nestedReferences;
      Status status = ConfigurationSynchronousWrapper.TryGetChildren((IConfigurationNode)nodeContext.UidNode, nodeContext.CallContext, reference, AttributeKeyword.VECTORS, out nestedReferences);
      var gridVectorsElement = new XElement("Vectors");
      gridNodeTypeDefinitionElement.Add(gridVectorsElement);

      if (!status.IsSuccessful)
      {
        _statusXmlFactory.AddStatus(gridVectorsElement, "AttributeStatus", status);
        return;
      }

      readInfo.Add(new AttributeRequest(AttributeKeyword.VECTORS, reference.Identifier));

      foreach (Reference nestedReference in nestedReferences)
      {
        // Each child is tested against the Grid type filter. A matching child is handed to the
        // writer the factory picks for its item, with this grid element as the terminal node and
        // Vectors as the builder, so nested output lands inside Vectors. With three children of
        // which one fails the filter, two are written by their writers and Vectors gains one
        // ElementStatus.
        if (_ddItemTypeFilter.IsMatchingDdItem(typeof(Grid), nestedReference.DdItem))
        {
          _ddElementWriterFactory.GetDdElementWriter(nestedReference.DdItem).WriteElement(gridNodeTypeDefinitionElement, gridVectorsElement, nestedReference, nodeContext, ref readInfo);
        }
        else
        {
          // An unsupported child doesn't stop the loop. A persisting error status is attached to
          // Vectors, and an error log entry naming both item types, the node and the status is
          // written before the next child is processed.
          var unsupportedStatus = new Status(StatusCodes.InformationModelStatus.ERROR_PARSEDEVICEDESCRIPTION_CHILD_NOT_SUPPORTED_WITHIN_GRID, StatusType.Persist, false);
          _statusXmlFactory.AddStatus(gridVectorsElement, "ElementStatus", unsupportedStatus);
          var logEntry = new LogEntry(string.Format("Unsupported child DdItem {0} found for DdItem {1} ", nestedReference.DdItem.GetType(), reference.DdItem.GetType()), new List<string> { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error);
          logEntry.ExtendedProperties.Add("Node", nodeContext.UidNode);
          logEntry.ExtendedProperties.Add("Status", unsupportedStatus);
          _logger.Log(logEntry);
        }
      }
    }

    /// <summary>
    /// Unlike WriteElement, this attaches the element to the builder up front and skips both the
    /// validity check and ProcessElement. It always does the full write, including vectors, and
    /// returns the grid element to the caller.
    /// </summary>
    public XElement UpdateUiElement(XElement nodeTypeTerminalNode, XElement uidDefinitionBuilder, Reference reference, NodeContext nodeContext, ref AttributeReadInfo readInfo)
    {
      XElement gridNodeTypeDefinitionElement = new XElement("Grid");
      uidDefinitionBuilder.Add(gridNodeTypeDefinitionElement);
      AddAttributeElements(new Dictionary<AttributeNameEnum, string> { { AttributeNameEnum.Validity, "Validity" } }, nodeContext, reference, ref gridNodeTypeDefinitionElement, ref readInfo);

      AddAttributeElements(_gridAttributeMapping, nodeContext, reference, ref gridNodeTypeDefinitionElement, ref readInfo);
      AddNestedVectorStructure(reference, nodeContext, ref gridNodeTypeDefinitionElement, ref readInfo);
      AddModificationAllowedElement(reference, ref gridNodeTypeDefinitionElement);
      return gridNodeTypeDefinitionElement;
    }

    private void AddModificationAllowedElement(Reference reference, ref XElement gridNodeTypeDefinitionElement)
    {
      // Passes this generator's runtime type, the item's type and the reference identifier to the
      // UID attribute writer.
      _uidAttributeWriter.AddBookmarkElement(gridNodeTypeDefinitionElement, GetType(), reference.DdItem.GetType(), reference.Identifier);
    }

    /// <summary>
    /// Writes the grid as a reference to an existing node. After the validity gate it adds the
    /// mapped attributes and a NodeId taken from the source node, but no vectors, and attaches the
    /// element last, so a disabled grid adds nothing.
    /// </summary>
    public void UpdateElementReference(IUidSourceNode uidSourceNode, XElement uidDefinitionBuilder, Reference reference, NodeContext nodeContext, ref AttributeReadInfo readInfo)
    {
      var gridNodeTypeDefinitionElement = new XElement("Grid");
      AddAttributeElements(new Dictionary<AttributeNameEnum, string> { { AttributeNameEnum.Validity, "Validity" } }, nodeContext, reference, ref gridNodeTypeDefinitionElement, ref readInfo);

      if (!IsValidityEnabled(gridNodeTypeDefinitionElement, reference.DdItem))
      {
        return;
      }

      AddAttributeElements(_gridAttributeMapping, nodeContext, reference, ref gridNodeTypeDefinitionElement, ref readInfo);
      // The source node must also implement INode; otherwise this cast throws
      // InvalidCastException.
      gridNodeTypeDefinitionElement.SetAttributeValue("NodeId", ((INode)uidSourceNode).NodeId.ToString());
      AddModificationAllowedElement(reference, ref gridNodeTypeDefinitionElement);
      uidDefinitionBuilder.Add(gridNodeTypeDefinitionElement);
    }

    #endregion Methods
  }
}
