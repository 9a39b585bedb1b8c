using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Configuration.Common.WorkspaceStorage;
using Velledex.CCS.Configuration.Common.WorkspaceStorage.DataItems;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.CCS.Configuration.Bootstrapper.Factories
{
  /// <summary>
  /// Turns an item's kind, as reported by the device description service, into the matching
  /// workspace object; unsupported item or variable kinds end in a StatusException instead of a
  /// null result.
  /// </summary>
  public class DataItemFactory : IDataItemFactory
  {
    private readonly ILogger _logger;
    private readonly IConfigurationSettings _configurationSettings;
    private readonly IBitEnumValueModificationRule _bitEnumValueModificationRule;
    private readonly IDefaultValueResolver _defaultValueResolver;

    public DataItemFactory(
      ILogger logger,
      IConfigurationSettings configurationSettings,
      IBitEnumValueModificationRule bitEnumRule,
      IDefaultValueResolver defaultValueResolver)
    {
      _logger = logger;
      _configurationSettings = configurationSettings;
      _bitEnumValueModificationRule = bitEnumRule;
      _defaultValueResolver = defaultValueResolver;
    }

    /// <inheritdoc />
    public IDataItem CreateDataItem(
      ItemTypeEnum itemType,
      uint itemId,
      IEddService eddService,
      CallHandleContext context,
      List<ReferenceIdentifierElement> parentKeyElements)
    {
      IDataItem dataItem;
      // Only Variable and Array items use the device description service here; the other kinds are
      // built from the item identifier and parent key alone.
      switch (itemType)
      {
        case ItemTypeEnum.Variable:
          dataItem = this.CreateVariable(eddService, itemId, context, parentKeyElements);
          break;
        case ItemTypeEnum.Block:
          dataItem = new BlockIndexItem(this, itemId, parentKeyElements);
          break;
        case ItemTypeEnum.Collection:
          dataItem = new DataItemCollection(this, itemId, parentKeyElements);
          break;
        case ItemTypeEnum.List:
          // An Array item keeps a reference to the service it was created with.
          dataItem = new ListDataItem(this, itemId, eddService, parentKeyElements);
          break;
        case ItemTypeEnum.Record:
          dataItem = new RecordDataItem(this, itemId, parentKeyElements);
          break;
        case ItemTypeEnum.VariableList:
          dataItem = new ValueArray(this, itemId, parentKeyElements);
          break;
        case ItemTypeEnum.ReferenceArray:
          dataItem = new ReferenceArrayItem(this, itemId, parentKeyElements);
          break;
        case ItemTypeEnum.BlockIndex:
          dataItem = new WorkspaceBlock(this, itemId, parentKeyElements);
          break;
        // Menu, Method, Command and VariableMember are named explicitly only to show they are
        // deliberately rejected; they share the default branch and raise INTERNAL.
        case ItemTypeEnum.Menu:
        case ItemTypeEnum.Action:
        case ItemTypeEnum.Command:
        case ItemTypeEnum.Member:
        default:
          throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.INTERNAL), string.Format("Unexpected item type: {0}.", itemType.ToString()));
      }

      return dataItem;
    }

    /// <summary>
    /// Creates a variable.
    /// </summary>
    /// <remarks>
    /// Internally GetVariableTypeSize() is also called to get the variable type/size of itemId.  For this
    /// internal call, to getVariableTypeSize(), the context and parentKeyElements have to be
    /// provided (along with the itemId and eddService).  In one case the caller has these and just passes
    /// them along.  In the other case, which occurs when initializing a menu's items, each item has no idea
    /// what cycle they are in or what their parent keys are.  The context determines how long to do the work
    /// of the call.
    /// </remarks>
    /// <param name="eddService"></param>
    /// <param name="itemId">The Item's identifier (19000111).</param>
    /// <param name="context">A call handle timing context.</param>
    /// <param name="parentKeyElements">The parent's compound key, if there is one.</param>
    /// <returns>An object representing the variable in the workspace.</returns>
    private IVariable CreateVariable(
      IEddService eddService,
      uint itemId,
      CallHandleContext context,
      List<ReferenceIdentifierElement> parentKeyElements)
    {
      // The variable's kind and size come from a single service call; Size is only consulted for
      // Unsigned variables.
      this.GetVariableTypeSize(itemId, out var type, out var size, eddService, context, parentKeyElements);
      IVariable variable;
      switch (type)
      {
        case VariableTypeEnum.Octet:
          variable = new OctetVariable(itemId, parentKeyElements, _configurationSettings);
          break;
        case VariableTypeEnum.Boolean:
          variable = new BooleanVariable(itemId, parentKeyElements, _configurationSettings);
          break;
        case VariableTypeEnum.Ascii:
          variable = new AsciiStringVariable(itemId, parentKeyElements, _configurationSettings);
          break;
        case VariableTypeEnum.Euc:
          variable = new StringVariable(itemId, parentKeyElements, _configurationSettings);
          break;
        case VariableTypeEnum.Index:
          // Enum variables need a second round of service calls to find their value container, so
          // they are built separately instead of being constructed directly here.
          variable = CreateIndexVariable(eddService, itemId, context, parentKeyElements);
          break;
        case VariableTypeEnum.Visible:
          variable = new VisibleStringVariable(itemId, parentKeyElements, _configurationSettings);
          break;
        case VariableTypeEnum.Float:
          variable = new FloatVariable(itemId, parentKeyElements, _configurationSettings);
          break;
        case VariableTypeEnum.PackedAscii:
          variable = new PackedAsciiVariable(itemId, parentKeyElements, _configurationSettings);
          break;
        case VariableTypeEnum.BitEnumerated:
          // BitEnum is the only variable type that takes the modification rule, logger and default
          // value resolver in addition to the settings.
          variable = new BitEnumeratedVariable(itemId, parentKeyElements, _bitEnumValueModificationRule, _logger, _configurationSettings, _defaultValueResolver);
          break;
        case VariableTypeEnum.Password:
          variable = new PasswordVariable(itemId, parentKeyElements, _configurationSettings);
          break;
        case VariableTypeEnum.Enumerated:
          variable = new EnumeratedVariable(itemId, parentKeyElements, _configurationSettings);
          break;
        case VariableTypeEnum.BitString:
          variable = new BitStringVariable(itemId, parentKeyElements, _configurationSettings);
          break;
        case VariableTypeEnum.Integer:
          variable = new IntegerVariable(itemId, parentKeyElements, _configurationSettings);
          break;
        case VariableTypeEnum.Time:
          variable = new TimeVariable(itemId, parentKeyElements, _configurationSettings);
          break;
        case VariableTypeEnum.DateTime:
          variable = new DateTimeVariable(itemId, parentKeyElements, _configurationSettings);
          break;
        case VariableTypeEnum.Date:
          variable = new DateVariable(itemId, parentKeyElements, _configurationSettings);
          break;
        case VariableTypeEnum.Duration:
          variable = new DurationVariable(itemId, parentKeyElements, _configurationSettings);
          break;
        case VariableTypeEnum.Double:
          variable = new DoubleVariable(itemId, parentKeyElements, _configurationSettings);
          break;
        case VariableTypeEnum.UnsignedInteger:
          // An Unsigned variable wider than 4 bytes becomes a StringVariable, so it is never held
          // as an UnsignedVariable; a size of exactly 4 still gives an UnsignedVariable.
          if (size <= 4)
          {
            variable = new UnsignedVariable(itemId, parentKeyElements, _configurationSettings);
          }
          else
          {
            variable = new StringVariable(itemId, parentKeyElements, _configurationSettings);
          }
          break;
        case VariableTypeEnum.TimeValue:
          variable = new TimeValueUnsignedLongVariable(itemId, parentKeyElements, _configurationSettings);
          break;
        // Else and Invalid are rejected as NOT_SUPPORTED, unlike unknown item types, which are
        // reported as INTERNAL.
        case VariableTypeEnum.Bit:
        case VariableTypeEnum.Undefined:
        default:
          throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.NOT_SUPPORTED), string.Format("Unexpected variable data type: {0}.", type));
      }

      return variable;
    }

    /// <summary>
    /// Creates a variable of type enumerated or bit-enumerated.
    /// </summary>
    /// <remarks>
    /// The enumeration attribute of itemId supplies the identifier of the container holding the
    /// enumeration's values; the type of that container decides which index variable is created.
    /// The context and parentKeyElements have to be provided (along with the itemId and eddService).
    /// In one case the caller has these and just passes them along. In the other case, which occurs
    /// when initializing a menu's items, each item has no idea what cycle they are in or what their
    /// parent keys are.  The context determines how long to do the work of the call.
    /// </remarks>
    /// <param name="eddService"></param>
    /// <param name="itemId">The Item's identifier (19000111).</param>
    /// <param name="context">A call handle timing context.</param>
    /// <param name="parentKeyElements">The parent's compound key, if there is one.</param>
    /// <returns>An object representing the variable in the workspace.</returns>
    private IIndexVariable CreateIndexVariable(
      IEddService eddService,
      uint itemId,
      CallHandleContext context,
      List<ReferenceIdentifierElement> parentKeyElements)
    {
      uint arrayId;
      var builder = new ReferenceIdentifierBuilder();
      // The identifier is built from the parent key plus this variable, so the Enums attribute is
      // read for this exact instance within its parent.
      var eddRefId = builder.CreateReferenceIdentifier(parentKeyElements, ItemTypeEnum.Variable, itemId);
      var attributesSpecifier = new[]
      {
        new AttributeSpecifier(AttributeNameEnum.IndexedItemId)
      };
      var eddAttributesSpecifier = new EddAttributesSpecifier(eddRefId, attributesSpecifier, context);
      var attributeResults = eddService.GetAttributes(eddAttributesSpecifier).ToArray();

      // Only the first result is checked, because a single attribute (Enums) was requested; an
      // empty result or a failed status is reported as an invalid argument rather than left to
      // fail on indexing.
      if (!attributeResults.Any() || !attributeResults[0].Status.IsSuccessful)
      {
        throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.INVALID_ARGUMENT_VALUE),
          string.Format("Unexpected result from getting array type of index variable {0}.", itemId));
      }

      // The Enums attribute value is taken as the identifier of the container holding the
      // enumeration's values, and Convert.ToUInt32 throws if the value cannot be converted to a
      // uint.
      arrayId = Convert.ToUInt32(attributeResults[0].Value);
      // The container's resolved item type, not the variable's own kind, decides which index
      // variable class is built; the variable's reference identifier is passed as the lookup
      // context.
      var resolvedItemType = eddService.GetItemById(eddRefId, arrayId, context).EddServiceReferenceIdentifier.ResolvedItemType;
      switch (resolvedItemType)
      {
        case ItemTypeEnum.List:
          return new UnsignedIndexVariable(itemId, arrayId, parentKeyElements, _configurationSettings);
        case ItemTypeEnum.ValueArray:
          return new ValueArrayIndex(itemId, arrayId, parentKeyElements, _configurationSettings);
        case ItemTypeEnum.ReferenceArray:
          // A VariableList container is the only case that receives the logger.
          return new IndexedUnsignedIntVariable(_logger, itemId, arrayId, parentKeyElements, _configurationSettings);
        default:
          throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.INTERNAL),
            string.Format("Creating index variable {0} of unexpected container type {1}.", itemId, resolvedItemType));
      }
    }

    /// <summary>
    /// Get a variable's type and its size, in bytes.
    /// </summary>
    /// <remarks>When parentKeyElements is provided, it supplies necessary values to construct a
    /// reference identifier needed to successfully code with the object model for fdi-cff.  When
    /// parentKeyElements is not provided, the itemId will be part of the identfier with the ItemType
    /// set to variable.</remarks>
    /// <param name="itemId">The Item's identifier (19000111).</param>
    /// <param name="type">The variable type.</param>
    /// <param name="size">The data size in bytes.</param>
    /// <param name="eddService"></param>
    /// <param name="context">A call handle timing context.</param>
    /// <param name="parentKeyElements">The parent's compound key, if there is one.</param>
    public void GetVariableTypeSize(uint itemId, out VariableTypeEnum type, out int size, IEddService eddService,
      CallHandleContext context, List<ReferenceIdentifierElement> parentKeyElements)
    {
      // A new list is built so the caller's parentKeyElements is never modified; with a null
      // parent the key holds only the variable element.
      var keyElements = new List<ReferenceIdentifierElement>();
      if (parentKeyElements != null)
      {
        keyElements.AddRange(parentKeyElements);
      }
      // The variable's own element is appended last, after the parent's elements, so the compound
      // key runs from outermost parent to this item.
      keyElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.Variable, itemId));
      var compoundKey = new CompoundKey(keyElements);
      // The same compound key is passed for both key arguments.
      var variableRefId = new IdedValueItemReferenceIdentifier(ItemTypeEnum.Variable, compoundKey, compoundKey);
      // Defaults are set before the service call so both out parameters are assigned, as C#
      // requires, even though every failure path after this throws.
      type = VariableTypeEnum.Undefined;
      size = 0;
      var attributesSpecifier = new[]
      {
        new AttributeSpecifier(AttributeNameEnum.VariableType),
        new AttributeSpecifier(AttributeNameEnum.VariableSize)
      };
      var eddAttributesSpecifier =
        new EddAttributesSpecifier(variableRefId, attributesSpecifier, context);
      var attributeResults = eddService.GetAttributes(eddAttributesSpecifier).ToList();
      // Results are looked up by attribute name rather than position, so the order in which the
      // service returns Kind and Size does not matter.
      var attributeResult = attributeResults.FirstOrDefault(rslt => rslt.AttributeName == AttributeNameEnum.VariableType);
      // A missing Kind result is treated as an invalid argument; a present but failed result
      // rethrows the service's own status so the caller sees the original cause.
      if (attributeResult == null)
      {
        throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.INVALID_ARGUMENT_VALUE),
          "Unexpected null return.");
      }

      if (!attributeResult.Status.IsSuccessful)
      {
        throw new StatusException(attributeResult.Status, string.Format("Getting type of variable {0}.", itemId));
      }

      // The Kind value is cast directly to VariableTypeEnum; a value outside the known members
      // passes here and is rejected later by the default branch in CreateVariable.
      type = (VariableTypeEnum) attributeResult.Value;
      attributeResult = attributeResults.FirstOrDefault(rslt => rslt.AttributeName == AttributeNameEnum.VariableSize);
      if (attributeResult == null)
      {
        throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.INVALID_ARGUMENT_VALUE),
          "Unexpected null return.");
      }

      if (attributeResult.Status.IsSuccessful)
      {
        // Convert.ToInt32 throws on a value that does not fit in an int, so an oversized Size
        // surfaces as an exception rather than a truncated size.
        size = Convert.ToInt32(attributeResult.Value);
      }
      else
      {
        throw new StatusException(attributeResult.Status, string.Format("Getting size of variable {0}.", itemId));
      }
    }
  }
}
