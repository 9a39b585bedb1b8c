/*
 * Builds a host-side default value for one device variable from data fetched through the EDD
 * service. FetchDefaultValue first reads the variable's type and size attributes, then picks a
 * default per type. Integer and floating types go through GetNonEnumeratedValue, which checks the
 * variable's min/max ranges. Enumerated and bit-enumerated types read their first entry through
 * ResolveItemByAttribute, GetEnumeratedValue and GetMinimumValue. Strings, byte arrays, times and
 * flags get fixed fillers, some of which depend on the protocol. The constructor sets four
 * collaborators, and the class holds no other state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Each call sends fresh queries to the EDD service; nothing is cached between calls.
/// </summary>
public class DefaultValueResolver3 : IDefaultValueFetcher
{
    private readonly IEddService eddService;
    private readonly IArithmeticOperatorFactory operatorFactory;
    /// <summary>
    /// Used only in type checks that choose string fillers and the DateTime default. It is not
    /// null-checked, and a null protocol matches neither HART nor Fieldbus.
    /// </summary>
    private readonly IProtocol protocol;
    private readonly ILogger hostLogging;

    public DefaultValueResolver3(IEddService eddService, IArithmeticOperatorFactory factory, IProtocol protocol, ILogger hostLogging)
    {
        if (eddService == null)
        {
            throw new ArgumentNullException("eddService");
        }

        if (factory == null)
        {
            throw new ArgumentNullException("factory");
        }

        this.eddService = eddService;
        this.operatorFactory = factory;
        this.protocol = protocol;
        this.hostLogging = hostLogging;
        // hostLogging must be non-null, because it is written to here during construction.
        this.hostLogging.Log(new LogEntry("HostDefaultValueResolver created", new List<string> { "General", "LifetimeManagement" }, null, TraceEventType.Information));
    }

    /// <summary>
    /// Missing or failed type and size attributes, an undefined range bound and an unsupported
    /// enumeration item type all reach the caller as StatusException. Only ObjectDisposedException
    /// is turned into a returned value.
    /// </summary>
    public DefaultValue FetchDefaultValue(IdedValueItemReferenceIdentifier valueDdItemReferenceIdentifier, CallHandleContext context)
    {
        if (valueDdItemReferenceIdentifier == null)
        {
            throw new ArgumentNullException("valueDdItemReferenceIdentifier");
        }

        DefaultValue value;
        try
        {
            var query = new List<AttributeSpecifier>();
            var typeAttributeSpecifier = new AttributeSpecifier(AttributeNameEnum.VariableType);
            var sizeAttributeSpecifier = new AttributeSpecifier(AttributeNameEnum.VariableSize);
            query.Add(typeAttributeSpecifier);
            query.Add(sizeAttributeSpecifier);

            // Both attributes are requested in a single service call.
            EddAttributesSpecifier eddAttributesSpecifier = new EddAttributesSpecifier(valueDdItemReferenceIdentifier, query, context);
            IEnumerable<AttributeResult> attributeResults = eddService.GetAttributes(eddAttributesSpecifier);

            // Materialized once so that the two lookups below do not enumerate the service result
            // twice.
            List<AttributeResult> attributeList = attributeResults.ToList();

            // If the attribute appears more than once, the first entry is used. Both a missing
            // entry and an unsuccessful one map to UnableToGetValue; the unsuccessful case also
            // keeps the service's status in the new ConfigurationStatus.
            AttributeResult typeResult = attributeList.FirstOrDefault(a => a.AttributeName == AttributeNameEnum.VariableType);

            if (typeResult == null)
            {
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.UnableToGetValue), "Failed to get varibale type");
            }

            if (typeResult.Status.IsSuccessful == false)
            {
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.UnableToGetValue, typeResult.Status), "Failed to get varibale type");
            }

            var varType = (VariableTypeEnum)typeResult.Value;

            AttributeResult sizeResult = attributeList.FirstOrDefault(a => a.AttributeName == AttributeNameEnum.VariableSize);

            if (sizeResult == null)
            {
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.UnableToGetValue), "Failed to get varibale size");
            }

            if (sizeResult.Status.IsSuccessful == false)
            {
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.UnableToGetValue, sizeResult.Status), "Failed to get varibale size");
            }

            // Convert.ToUInt32 throws for negative or out-of-range values, and those exceptions
            // are not caught here. The size serves as a width for integers, a length for strings
            // and octets, and a bit count for BitString.
            uint size = Convert.ToUInt32(sizeResult.Value);

            object rawValue = null;

            switch (varType)
            {
                case VariableTypeEnum.UnsignedInteger:
                    // Sizes up to 4 use 32-bit arithmetic and larger sizes use 64-bit. The value 1
                    // is the preferred default, and the ranges decide whether it is kept.
                    if (size <= 4)
                    {
                        rawValue = GetNonEnumeratedValue<uint>(valueDdItemReferenceIdentifier, context, 1, this.operatorFactory.CreateArithmeticOperator<uint>());
                    }
                    else
                    {
                        rawValue = GetNonEnumeratedValue<ulong>(valueDdItemReferenceIdentifier, context, 1, this.operatorFactory.CreateArithmeticOperator<ulong>());
                    }

                    break;
                case VariableTypeEnum.Float:
                    // Floating types use 0 as the preferred default instead of 1.
                    rawValue = GetNonEnumeratedValue<float>(valueDdItemReferenceIdentifier, context, 0, this.operatorFactory.CreateArithmeticOperator<float>());

                    break;
                case VariableTypeEnum.Double:
                    rawValue = GetNonEnumeratedValue<double>(valueDdItemReferenceIdentifier, context, 0, this.operatorFactory.CreateArithmeticOperator<double>());

                    break;
                case VariableTypeEnum.Integer:
                    if (size <= 4)
                    {
                        rawValue = GetNonEnumeratedValue<int>(valueDdItemReferenceIdentifier, context, 1, this.operatorFactory.CreateArithmeticOperator<int>());
                    }
                    else
                    {
                        rawValue = GetNonEnumeratedValue<long>(valueDdItemReferenceIdentifier, context, 1, this.operatorFactory.CreateArithmeticOperator<long>());
                    }

                    break;
                case VariableTypeEnum.Enumerated:
                    // Three lookups are chained: the enumeration item set id, then the item
                    // itself, then the value of its first entry.
                    EddServiceReference eddServiceReference = ResolveItemByAttribute(valueDdItemReferenceIdentifier, context);
                    rawValue = GetEnumeratedValue(eddServiceReference, context);
                    break;
                case VariableTypeEnum.BitEnumerated:
                    // The MinValue feature of the first BitEnumerations child becomes the default.
                    // When there is no child or any service error occurs, the result is 0.
                    rawValue = GetMinimumValue(valueDdItemReferenceIdentifier, context, Velledex.CCS.Common.Data.ReferenceIdentifier.ItemTypeEnum.BitEnumerations, FeatureType.MinValue);
                    break;
                case VariableTypeEnum.Ascii:
                    rawValue = GetStringValue(size, '?');
                    break;
                case VariableTypeEnum.PackedAscii:
                case VariableTypeEnum.Password:
                    // HART pads packed strings and passwords with '?', and every other protocol
                    // pads them with spaces. A size of 0 gives an empty string.
                    if (this.protocol is HartProtocol)
                    {
                        rawValue = GetStringValue(size, '?');
                    }
                    else
                    {
                        rawValue = GetStringValue(size, ' ');
                    }

                    break;
                case VariableTypeEnum.Date:
                    // The Date default is an empty string, not a DateTime.
                    rawValue = string.Empty;
                    break;
                case VariableTypeEnum.Octet:
                    // Gives a buffer of exactly size bytes, each set to 0x20. A size of 0 gives an
                    // empty array.
                    var buffer = new byte[(int)size];
                    for (int j = 0; j < size; j++)
                    {
                        buffer[j] = 0x20;
                    }

                    rawValue = buffer;
                    break;
                case VariableTypeEnum.Visible:
                    rawValue = GetStringValue(size, ' ');
                    break;
                case VariableTypeEnum.Duration:
                    rawValue = new DateTime(1900, 1, 1);
                    break;
                case VariableTypeEnum.DateTime:
                    // Integer division by 100 and multiplication by 100 keeps only the century.
                    // The Fieldbus default is therefore midnight on January 1 of the first year of
                    // the current UTC century, while other protocols get a fixed value.
                    if (this.protocol is FieldbusProtocol)
                    {
                        DateTime now = DateTime.UtcNow;
                        rawValue = new DateTime(now.Year / 100 * 100, 1, 1, 0, 0, 0, 000);
                    }
                    else
                    {
                        rawValue = new DateTime(1900, 1, 1, 0, 0, 0, 000);
                    }

                    break;
                case VariableTypeEnum.Time:
                    rawValue = new DateTime(1984, 1, 1, 0, 0, 0, 000);
                    break;
                case VariableTypeEnum.TimeValue:
                    rawValue = new TimeSpan(0, 0, 0, 0, 000);
                    break;
                case VariableTypeEnum.Index:
                case VariableTypeEnum.Bit:
                    // Index and Bit both default to a boxed uint 0, not an int.
                    rawValue = 0u;
                    break;
                case VariableTypeEnum.Boolean:
                    rawValue = false;
                    break;
                case VariableTypeEnum.BitString:
                    // Size is read as a bit count here. A size of 16 gives a two-byte zeroed
                    // buffer, while a size of 12 throws UnsupportedBoolValue.
                    if (size % 8 == 0)
                    {
                        var bitBuffer = new byte[size / 8];
                        rawValue = bitBuffer;
                    }
                    else
                    {
                        throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.UnsupportedBoolValue), "BitString length is not a multiple of 8");
                    }

                    break;

                // These types, and any type not listed, leave rawValue null, but the result still
                // carries HostDefaultValue quality.
                case VariableTypeEnum.ByteString:
                case VariableTypeEnum.DdStructure:
                case VariableTypeEnum.Backus1_0:
                case VariableTypeEnum.Edd3_0:
                case VariableTypeEnum.UserDefinedType:
                default:
                    break;
            }

            value = new DefaultValue(rawValue, new DataQuality(QualityEnum.HostDefaultValue));
        }
        catch (ObjectDisposedException)
        {
            // A disposed service yields a null value with Unavailable quality, so callers can tell
            // it apart from a real default.
            value = new DefaultValue(null, new DataQuality(QualityEnum.Unavailable));
        }

        return value;
    }

    /// <summary>
    /// Returns resolution when some range of the variable holds it. Otherwise it returns the
    /// clamped candidate whose sum with resolution is greatest. It returns null when the variable
    /// has no range children.
    /// </summary>
    private object GetNonEnumeratedValue<TType>(IDdAttributeAccessIdentifier valueDdItemReferenceIdentifier, CallHandleContext context, TType resolution, IArithmeticOperator<TType> arWrapper)
    {
        object value = null;

        // Targets the MinMaxValues keyword of the variable; each child of that keyword is one
        // min/max pair.
        var rangeIdentifier = (DdItemReferenceIdentifier)new ReferenceIdentifierBuilder().CreateAttributeKeywordReferenceIdentifier(valueDdItemReferenceIdentifier, Velledex.CCS.Common.Data.ReferenceIdentifier.ItemTypeEnum.MinMaxValues);

        EddChildrenSpecifier eddChildrenSpecifier = new EddChildrenSpecifier(rangeIdentifier, context);

        IEnumerable<EddServiceReference> related = eddService.GetChildren(eddChildrenSpecifier);

        bool matchFound = false;
        var candidates = new List<Tuple<int, object>>();
        int index = 0;

        foreach (EddServiceReference relatedReference in related)
        {
            // The range minimum is read from the MinValue feature and the maximum from the MaxValue
            // feature, and each is converted to TType before it is compared. A bound the service
            // could not evaluate (one naming a value that is not available) is not defined.
            IFeature minimumFeature = relatedReference.LookUpFeature(FeatureType.MinValue);
            IFeature maximumFeature = relatedReference.LookUpFeature(FeatureType.MaxValue);
            // A single undefined bound aborts the whole search with a StatusException, which
            // FetchDefaultValue does not catch.
            if (!minimumFeature.IsDefined || !maximumFeature.IsDefined)
            {
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.UnableToGetValue), "MinMaxValue pair must be defined");
            }

            object minimumRaw = minimumFeature.Value;
            object maximumRaw = maximumFeature.Value;

            TType minimum = arWrapper.Convert(minimumRaw);
            TType maximum = arWrapper.Convert(maximumRaw);

            // Ranges are tried in the order the service returns them. The first range holding the
            // resolution ends the search, and any candidates collected before it are ignored.
            if (arWrapper.IsBetween(resolution, minimum, maximum))
            {
                matchFound = true;
                value = resolution;
                break;
            }

            // Clamp returns object, so each candidate is converted back to TType in the second
            // loop.
            object clampedValue = arWrapper.Clamp(resolution, minimum, maximum);
            candidates.Add(Tuple.Create(index, clampedValue));
            index++;
        }

        if (matchFound == true)
        {
            return value;
        }

        // With Add and IsGreater acting as ordinary addition and comparison, resolution 1 with
        // candidates 5 and 2 gives sums 6 and 3, so 5 is returned. Since resolution is constant,
        // this prefers the largest candidate.
        TType greatestSum = arWrapper.Zero;
        var sums = new List<Tuple<TType, TType>>();

        foreach (Tuple<int, object> candidate in candidates)
        {
            TType candidateValue = arWrapper.Convert(candidate.Item2);
            TType sum = arWrapper.Add(resolution, candidateValue);
            sums.Add(Tuple.Create(candidateValue, sum));

            if (arWrapper.IsGreater(sum, greatestSum))
            {
                greatestSum = sum;
            }
        }

        foreach (Tuple<TType, TType> sumCandidate in sums)
        {
            // The first candidate whose sum equals the greatest wins ties. Exact Equals is
            // workable for float and double because greatestSum is copied from a stored sum rather
            // than recomputed.
            if (sumCandidate.Item2.Equals(greatestSum))
            {
                value = sumCandidate.Item1;
                break;
            }
        }

        return value;
    }

    /// <summary>
    /// Appends filler size times, so a size of 0 gives an empty string.
    /// </summary>
    private static string GetStringValue(uint size, char filler)
    {
        var stringBuilder = new StringBuilder();
        int i = 0;

        while (i < size)
        {
            stringBuilder.Append(filler);
            i++;
        }

        return stringBuilder.ToString();
    }

    /// <summary>
    /// Reads featureType from the first child of variableType under the variable and converts it to
    /// uint. The child key is the variable's key elements followed by the element (variableType,
    /// 0). The result is 0 when there are no children. An ObjectDisposedException also gives 0
    /// without logging; any other exception is logged as an error with the exception attached and
    /// then gives 0.
    /// </summary>
    private uint GetMinimumValue(IDdAttributeAccessIdentifier valueDdItemReferenceIdentifier, CallHandleContext context, Velledex.CCS.Common.Data.ReferenceIdentifier.ItemTypeEnum variableType, FeatureType featureType)
    {
        uint value = 0;

        try
        {
            var referenceIdentifierElements = new List<ReferenceIdentifierElement>();

            var keyElement = new ReferenceIdentifierElement(variableType, 0);
            referenceIdentifierElements.AddRange(valueDdItemReferenceIdentifier.AttributeAccessKey.KeyElements);
            referenceIdentifierElements.Add(keyElement);

            var key = new CompoundKey(referenceIdentifierElements);
            var childrenAttributesSpecifier = new EddChildrenSpecifier(new AttributeKeywordReferenceIdentifier(variableType, key), context);

            IList<EddServiceReference> minimumValueAttributes;
            IEnumerable<EddServiceReference> attributesEnumerable = eddService.GetChildren(childrenAttributesSpecifier);

            // A result that is already a list is used without copying. Otherwise it is
            // materialized once so that Any and First do not enumerate the service result twice.
            if (attributesEnumerable is IList<EddServiceReference>)
            {
                minimumValueAttributes = (IList<EddServiceReference>)attributesEnumerable;
            }
            else
            {
                minimumValueAttributes = attributesEnumerable.ToList();
            }

            if (minimumValueAttributes.Any() == true)
            {
                // A conversion failure here also lands in the general catch below, so it is logged
                // and gives 0.
                value = Convert.ToUInt32(minimumValueAttributes.First().LookUpFeature(featureType).Value);
            }
        }
        catch (ObjectDisposedException)
        {
            value = 0;
        }
        catch (Exception exception)
        {
            var errorLog = new LogEntry(string.Format("Exception encountered trying to get enumeration values for: {0}", valueDdItemReferenceIdentifier.GetAttributeAccessKeyAsString()), new List<string> { "General", "Default Value" }, null, TraceEventType.Error);
            errorLog.ExtendedProperties.Add("Exception", exception);
            hostLogging.Log(errorLog);
            value = 0;
        }

        return value;
    }

    /// <summary>
    /// Get an EDD service reference for an enumeration ddItem
    /// </summary>
    /// <param name="valueDdItemReferenceIdentifier">Reference identifier of the ddItem</param>
    /// <param name="context">callhandle context</param>
    /// <returns>EddServiceReference</returns>
    public EddServiceReference ResolveItemByAttribute(DdItemReferenceIdentifier valueDdItemReferenceIdentifier, CallHandleContext context)
    {
        if (valueDdItemReferenceIdentifier == null)
        {
            throw new ArgumentNullException("valueDdItemReferenceIdentifier");
        }

        var query = new List<AttributeSpecifier>();
        var enumerationAttributeSpecifier = new AttributeSpecifier(AttributeNameEnum.EnumeratedItemSet);
        query.Add(enumerationAttributeSpecifier);

        EddAttributesSpecifier eddAttributesSpecifier = new EddAttributesSpecifier(valueDdItemReferenceIdentifier, query, context);
        IEnumerable<AttributeResult> attributeResults = eddService.GetAttributes(eddAttributesSpecifier);
        // The attribute's value is used as the id of the enumeration item, which GetItemById
        // resolves relative to the variable's identifier.
        AttributeResult valueAttributeResult = attributeResults.FirstOrDefault(a => a.AttributeName == AttributeNameEnum.EnumeratedItemSet);

        if (valueAttributeResult == null)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.NoResult), "Null result received");
        }

        // Conversion errors are not caught here and propagate out through FetchDefaultValue.
        uint valueId = Convert.ToUInt32(valueAttributeResult.Value);

        return eddService.GetItemById(valueDdItemReferenceIdentifier, valueId, context);
    }

    /// <summary>
    /// A local variable or local parameter enumeration defaults to 0. A variable defaults to the
    /// Value feature of its first enumeration, and any other item type throws.
    /// </summary>
    private uint GetEnumeratedValue(EddServiceReference eddServiceReference, CallHandleContext context)
    {
        Velledex.CCS.Common.Data.ReferenceIdentifier.ItemTypeEnum itemType = eddServiceReference.EddServiceReferenceIdentifier.ResolvedItemType;
        switch (itemType)
        {
            case Velledex.CCS.Common.Data.ReferenceIdentifier.ItemTypeEnum.VariableLocalParameter:
            case Velledex.CCS.Common.Data.ReferenceIdentifier.ItemTypeEnum.VariableLocal:
                return 0;

            case Velledex.CCS.Common.Data.ReferenceIdentifier.ItemTypeEnum.Variable:
                var identifier = new AttributeKeywordReferenceIdentifier(Velledex.CCS.Common.Data.ReferenceIdentifier.ItemTypeEnum.Enumerations, eddServiceReference.EddServiceReferenceIdentifier.AttributeAccessKey);
                // Service failures inside GetMinimumValue are logged and give 0, so they do not
                // reach FetchDefaultValue as exceptions.
                return GetMinimumValue(identifier, context, Velledex.CCS.Common.Data.ReferenceIdentifier.ItemTypeEnum.Enumerations, FeatureType.Value);

            default:
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.UnsupportedVariableType), "Unable to receive correct variable type");
        }
    }
}
