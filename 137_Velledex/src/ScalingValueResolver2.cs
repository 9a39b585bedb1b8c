/*
 * Converts an item's value between its stored form and its scaled form by multiplying or dividing
 * by the item's scaling factor. Both public methods go through _GetScaledValue. It reads the
 * item's variable type from the EDD service and, only for the five scalable types, reads the
 * factor from the scaling factor resolver. The arithmetic is done in double, and a function for
 * each direction then converts the result to a type taken from two static lookup tables. A
 * non-scalable type, a null factor or an integral factor of 1 returns the input object unchanged,
 * and so does a disposed service during the lookup.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

/// <summary>
/// Scales and descales values of a dd item with the item's scaling factor
/// </summary>
public class ScalingValueResolver2 : IScalingValueResolver
{
    /// <summary>
    /// Used only to read the ScalingFactor attribute, and called through its IAttributeResolver
    /// interface, so the instance passed in must implement that interface as well.
    /// </summary>
    private readonly IScalingFactorResolver m_scalingFactorResolver;
    /// <summary>
    /// Queried here only for the VariableType attribute.
    /// </summary>
    private readonly IEddService m_eddService;
    private readonly ILogger m_logger;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="eddService">Service to provide access to edd item data</param>
    /// <param name="scalingFactorResolver">Resolver used to read the scaling factor attribute</param>
    public ScalingValueResolver2(IScalingFactorResolver scalingFactorResolver, IEddService eddService, ILogger logger)
    {
        if (scalingFactorResolver == null)
            throw new ArgumentNullException("scalingFactorResolver");
        if (eddService == null)
            throw new ArgumentNullException("eddService");

        m_scalingFactorResolver = scalingFactorResolver;
        m_eddService = eddService;
        m_logger = logger;

        m_logger.Log(new LogEntry("ScalingValueResolver created", new List<string> { "General", "LifetimeManagement" }, null, TraceEventType.Information));
    }

    #region Public methods

    /// <summary>
    /// Gets the value multiplied by the scaling factor of the item
    /// </summary>
    /// <param name="getValueSpecifier">Identifies the item whose scaling factor is used</param>
    /// <param name="originalValueObj">Value to scale</param>
    /// <param name="callHandleContext">Associated with the operation to retrieve the attibute values</param>
    /// <returns>The scaled value</returns>
    public object ToScaledValue(GetValueSpecifier getValueSpecifier, CallHandleContext callHandleContext, object originalValueObj)
    {
        // Multiplies in double, and _ScaleValue then picks the result type. For example, an
        // Integer value 5 with int factor 10 gives 50.0, returned as long 50, while with double
        // factor 0.5 it gives 2.5 and stays double.
        return _GetScaledValue(getValueSpecifier, callHandleContext, originalValueObj, _ScaleValue, (x, y) => x * y);
    }

    /// <summary>
    /// This divides a shown value by the factor for storage, which is the inverse of
    /// ToScaledValue. For example, 1.0 with factor 0.1 gives 10.
    /// </summary>
    public object ToUnscaledValue(GetValueSpecifier getValueSpecifier, CallHandleContext callHandleContext, object scaledValueObj)
    {
        // Divides in double, and _DescaleValue converts back to the stored type. An Integer item
        // with factor 0.1 and shown value 2.5 gives 25.0, returned as long 25.
        return _GetScaledValue(getValueSpecifier, callHandleContext, scaledValueObj, _DescaleValue, (x, y) => x / y);
    }

    #endregion

    #region Private methods

    private object _GetScaledValue(GetValueSpecifier getValueSpecifier, CallHandleContext callHandleContext, 
        object originalValueObj, Func<object, object, VariableTypeEnum, object> scalingFunction, 
        Func<double, double, double> scaleFunction)
    {
        if (getValueSpecifier == null)
            throw new ArgumentNullException("getValueSpecifier");
        
        if (originalValueObj == null)
            throw new ArgumentNullException("originalValueObj");

        object scaledValueObj = originalValueObj;

        VariableTypeEnum variableType;
        object scalingFactor;
        _GetVariableTypeAndScalingFactor(getValueSpecifier, callHandleContext, out variableType, out scalingFactor);

        // Both tests must pass, otherwise the input object is returned as given, with no type
        // conversion. A zero factor gives an infinite quotient when descaling, which stays
        // infinite for Double and Float and makes the conversion to long or ulong throw
        // OverflowException.
        if (_IsTypeUsingScalingFactor(variableType) && _IsRatioScalingFactor(scalingFactor))
        {
            scaledValueObj = scaleFunction(Convert.ToDouble(originalValueObj), Convert.ToDouble(scalingFactor));
            //convert the variable back to its original type
            scaledValueObj = scalingFunction(scaledValueObj, scalingFactor, variableType);
        }

        return scaledValueObj;
    }

    /// <summary>
    /// Does two attribute lookups in order. The variable type comes first, because the scaling
    /// factor is requested only when that type is scalable. Problems in the first lookup are thrown
    /// as exceptions, not replaced with defaults.
    /// </summary>
    private void _GetVariableTypeAndScalingFactor(GetValueSpecifier getValueSpecifier, 
        CallHandleContext callHandleContext, out VariableTypeEnum variableType, out object scalingFactor)
    {
        EddAttributesSpecifier variableTypeGetAttributeValueSpecifier;
        EddAttributesSpecifier scalingFactorGetAttributeValueSpecifier;

        if (getValueSpecifier == null)
            throw new ArgumentNullException("getValueSpecifier");

        scalingFactor = null;

        try
        {
            List<AttributeSpecifier> attributeSpecifierList = new List<AttributeSpecifier>();

            AttributeSpecifier labelSpecifier = new AttributeSpecifier(AttributeNameEnum.VariableType);
            attributeSpecifierList.Add(labelSpecifier);

            variableTypeGetAttributeValueSpecifier = new EddAttributesSpecifier(
                getValueSpecifier.DdItemReferenceIdentifier,
                attributeSpecifierList, callHandleContext);

            // First with a predicate throws InvalidOperationException if the service returns no
            // VariableType result.
            AttributeResult variableTypeAttributeResult = m_eddService.GetAttributes(variableTypeGetAttributeValueSpecifier).ToList().First(x => x.AttributeName == AttributeNameEnum.VariableType);
            // A failed status is reported together with the item's identifier. If the identifier
            // is not an IdedValueItemReferenceIdentifier, an ArgumentException is thrown instead
            // of the StatusException.
            if (!variableTypeAttributeResult.Status.IsSuccessful)
            {
                IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier = getValueSpecifier.DdItemReferenceIdentifier as IdedValueItemReferenceIdentifier;
                if (idedValueItemReferenceIdentifier == null)
                {
                    throw new ArgumentException("getValueSpecifier does not contain a IdedValueItemReferenceIdentifier");
                }

                throw new StatusException(variableTypeAttributeResult.Status, string.Format("Unable to get vraiable type for {0}", idedValueItemReferenceIdentifier));
            }

            // The value must be exactly a VariableTypeEnum. Any other runtime type is reported as
            // an Unknown configuration status, handled the same way as a failed lookup.
            if (variableTypeAttributeResult.Value.GetType() != typeof(VariableTypeEnum))
            {
                IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier = getValueSpecifier.DdItemReferenceIdentifier as IdedValueItemReferenceIdentifier;
                if (idedValueItemReferenceIdentifier == null)
                {
                    throw new ArgumentException("getValueSpecifier does not contain a IdedValueItemReferenceIdentifier");
                }

                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.Unknown), string.Format("Variable type {0} received for {1}", variableTypeAttributeResult.Value.GetType(), idedValueItemReferenceIdentifier));
            }

            variableType = (VariableTypeEnum)variableTypeAttributeResult.Value;

            // This return leaves scalingFactor null, which is harmless because the caller's type
            // test fails before the factor is looked at.
            if (!_IsTypeUsingScalingFactor(variableType))
            {
                return;
            }

            List<AttributeSpecifier> scalingFactorSpecifierList = new List<AttributeSpecifier>();

            AttributeSpecifier scalingFactorSpecifier = new AttributeSpecifier(AttributeNameEnum.ScalingFactor);
            scalingFactorSpecifierList.Add(scalingFactorSpecifier);

            scalingFactorGetAttributeValueSpecifier = new EddAttributesSpecifier(
                getValueSpecifier.DdItemReferenceIdentifier,
                scalingFactorSpecifierList, callHandleContext);

            // The factor is kept as whatever object the resolver returns. Its runtime type decides
            // the outcome later in _IsRatioScalingFactor and _IsFloatingPointScalingFactor.
            AttributeResult scalingFactorAttribute = ((IAttributeResolver)m_scalingFactorResolver).GetAttributes(scalingFactorGetAttributeValueSpecifier, callHandleContext).First(x => x.AttributeName == AttributeNameEnum.ScalingFactor);
            scalingFactor = scalingFactorAttribute.Value;
        }
        catch (ObjectDisposedException)
        {
            //ignore with the logic below
            variableType = VariableTypeEnum.Undefined;
            // Undefined is not in scalableTypes, so after a disposed service the caller returns
            // the value unchanged and this 1.0 factor is never applied.
            scalingFactor = 1.0;
        }
    }

    /// <summary>
    /// Converts the result after multiplying. Float and Double both come back as double, because
    /// scaleVariableTypeEnumLookup widens Float.
    /// </summary>
    private object _ScaleValue(object originalValueObj, object scalingFactorObj, VariableTypeEnum variableType)
    {
        object scaledValueObj = originalValueObj;

        if (!_IsTypeUsingScalingFactor(variableType))
            return scaledValueObj;

        switch (variableType)
        {
            case VariableTypeEnum.Float:
            case VariableTypeEnum.Double:
                scaledValueObj = Convert.ChangeType(originalValueObj, _TypeToScale(variableType), new System.Globalization.NumberFormatInfo());
                break;
            case VariableTypeEnum.Integer:
            case VariableTypeEnum.UnsignedInteger:
            case VariableTypeEnum.BitEnumerated:
                scaledValueObj = _ScaleIntegerValue(originalValueObj, scalingFactorObj, variableType);
                break;
            // Reached only if a type is added to scalableTypes without a matching case here.
            default:
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidType), string.Format("Unhandled scalable variable type {0}", variableType));
        }

        return scaledValueObj;
    }

    /// <summary>
    /// For an integral variable, a double or float factor keeps the result as double so fractions
    /// survive. Otherwise the result becomes long or ulong, which rounds to the nearest integer
    /// (ties to even) and throws OverflowException when out of range, for example a negative
    /// product for an UnsignedInteger item.
    /// </summary>
    private object _ScaleIntegerValue(object scaledValueObj, object scalingFactorObj, VariableTypeEnum variableType)
    {
        if (scaledValueObj == null)
            throw new ArgumentNullException("scaledValue");
        if (scalingFactorObj == null)
            throw new ArgumentNullException("scalingFactor");

        if (_IsFloatingPointScalingFactor(scalingFactorObj, variableType))
            return Convert.ChangeType(scaledValueObj, TypeCode.Double, new System.Globalization.NumberFormatInfo());

        return Convert.ChangeType(scaledValueObj, _TypeToScale(variableType), new System.Globalization.NumberFormatInfo());
    }

    /// <summary>
    /// Converts the result after dividing, using descaleVariableTypeEnumLookup, so each value
    /// returns in its stored type: Float as float, and integral types rounded to long or ulong.
    /// </summary>
    private object _DescaleValue(object originalValueObj, object scalingFactorObj, VariableTypeEnum variableType)
    {
        if (originalValueObj == null)
            throw new ArgumentNullException("descaledValue");
        if (scalingFactorObj == null)
            throw new ArgumentNullException("scalingFactor");

        return Convert.ChangeType(originalValueObj, _TypeToDescale(variableType), new System.Globalization.NumberFormatInfo());
    }

    /// <summary>
    /// Only integral variable types can give true; Float, Double and every other type give false.
    /// </summary>
    private bool _IsFloatingPointScalingFactor(object scalingFactor, VariableTypeEnum variableType)
    {
        if (scalingFactor == null)
            throw new ArgumentNullException("scalingFactor");

        bool isFloatingPoint = false;

        switch (variableType)
        {
            case VariableTypeEnum.Integer:
            case VariableTypeEnum.UnsignedInteger:
            case VariableTypeEnum.BitEnumerated:
                isFloatingPoint = (scalingFactor is double) || (scalingFactor is float);
                break;
        }

        return isFloatingPoint;
    }

    private bool _IsTypeUsingScalingFactor(VariableTypeEnum variableType)
    {
        return scalableTypes.Any(x => x == variableType);
    }

    /// <summary>
    /// Decides whether the factor changes anything at all. An int, uint, long or ulong factor
    /// within 0.1 of 1, which for integers means exactly 1, counts as no scaling. A double 1.0
    /// still counts as a ratio and goes through the conversion step, and other factor types such as
    /// short or decimal also return true.
    /// </summary>
    private bool _IsRatioScalingFactor(object scalingFactor)
    {
        if (scalingFactor == null)
            return false;

        if ((scalingFactor is int) || (scalingFactor is uint) || (scalingFactor is long) || (scalingFactor is ulong))
        {
            if (Math.Abs(Convert.ToDouble(scalingFactor) - 1.0) < .1)
                return false;
        }

        return true;
    }

    /// <summary>
    /// The keys match scalableTypes, so this KeyNotFoundException can be hit only for a type
    /// outside that list.
    /// </summary>
    private Type _TypeToScale(VariableTypeEnum variableType)
    {
        Type val = null;
        if (!scaleVariableTypeEnumLookup.TryGetValue(variableType, out val))
        {
            throw new KeyNotFoundException(string.Format("VariableTypeEnum {0} not found", variableType));
        }
        return val;
    }
    private Type _TypeToDescale(VariableTypeEnum variableType)
    {
        Type val = null;
        if (!descaleVariableTypeEnumLookup.TryGetValue(variableType, out val))
        {
            throw new KeyNotFoundException(string.Format("VariableTypeEnum {0} not found", variableType));
        }
        return val;
    }
    #endregion


    #region fields/constants
    /// <summary>
    /// The only variable types whose values are ever scaled; values of any other type pass through
    /// unchanged.
    /// </summary>
    private static readonly List<VariableTypeEnum> scalableTypes = new List<VariableTypeEnum>() { VariableTypeEnum.Double, VariableTypeEnum.Float, VariableTypeEnum.Integer, VariableTypeEnum.UnsignedInteger, VariableTypeEnum.BitEnumerated };
    /// <summary>
    /// Float maps to double here but to float in the descale table, so a scaled Float value comes
    /// back wider than its stored form.
    /// </summary>
    private static readonly Dictionary<VariableTypeEnum, Type> scaleVariableTypeEnumLookup = new Dictionary<VariableTypeEnum, Type>()
    {
        { VariableTypeEnum.Double, typeof(double) },
        { VariableTypeEnum.Float, typeof(double) },
        { VariableTypeEnum.Integer, typeof(long) },
        { VariableTypeEnum.BitEnumerated, typeof(ulong) },
        { VariableTypeEnum.UnsignedInteger, typeof(ulong) }
    };
    private static readonly Dictionary<VariableTypeEnum, Type> descaleVariableTypeEnumLookup = new Dictionary<VariableTypeEnum, Type>()
    {
        { VariableTypeEnum.Double, typeof(double) },
        { VariableTypeEnum.Float, typeof(float) },
        { VariableTypeEnum.Integer, typeof(long) },
        { VariableTypeEnum.BitEnumerated, typeof(ulong) },
        { VariableTypeEnum.UnsignedInteger, typeof(ulong) }
    };

    #endregion
}
