/*
 * Reads a parameter's default value from the EDD service and turns it into a CCS value with good
 * quality. ReadDefaultValue asks for just the DefaultValue attribute and throws a StatusException
 * if that attribute's status is unsuccessful. Otherwise it fetches the parameter's type and size
 * so the converter can interpret the raw value. A null raw value, a failed conversion or an
 * ObjectDisposedException during the read all give null.
 */
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.Logging.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ValueData;
using static System.FormattableString;

public class DefaultValueResolver : IDefaultValueReader
{
	private readonly IParameterObjectValueConverter _parameterObjectValueConverter;
	private readonly IEddService _eddService;
	private readonly ILogger _logger;
	public DefaultValueResolver(
		IParameterObjectValueConverter parameterObjectValueConverter,
		IEddService eddService,
		ILogger logger)
	{
        _parameterObjectValueConverter = parameterObjectValueConverter;
        _eddService = eddService;
        _logger = logger;
		var logEntry = new LogEntry(Invariant($"DdDefaultValueResolver created"),
				new List<string>()
				{
					"General",
					"LifetimeManagement",
				},
				null,
				TraceEventType.Information);
		_logger.Log(logEntry);
	}
	
	public DefaultValue ReadDefaultValue(
		IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier,
		CallHandleContext callHandleContext)
	{
		DefaultValue defaultValue = null;

		if (idedValueItemReferenceIdentifier == null)
		{
			throw new ArgumentNullException(nameof(idedValueItemReferenceIdentifier));
		}

		try
		{
            var specifiers = new List<AttributeSpecifier>();
			// Only the DefaultValue attribute is requested. First throws InvalidOperationException
			// if the results lack it, and that exception is not caught here.
			var specifier = new AttributeSpecifier(AttributeNameEnum.DefaultValue);
            specifiers.Add(specifier);
            var eddAttributesSpecifier = new EddAttributesSpecifier(idedValueItemReferenceIdentifier, specifiers, callHandleContext);
            
            var getAttributesResult = new List<AttributeResult>(_eddService.GetAttributes(eddAttributesSpecifier));

            var defaultValueAttributeResult =
                getAttributesResult.First(e => e.AttributeName == AttributeNameEnum.DefaultValue);

			// An unsuccessful status becomes a StatusException carrying that status. The catch
			// below handles only ObjectDisposedException, so this exception reaches the caller.
			if (!defaultValueAttributeResult.Status.IsSuccessful)
			{
				throw new StatusException(defaultValueAttributeResult.Status, string.Format("Unable to get default value for {0}", idedValueItemReferenceIdentifier));
			}

			// A null raw attribute value means there is no default, and the method returns null
			// rather than throwing.
			if (defaultValueAttributeResult.Value == null)
			{
                defaultValue = null;
			}
			else
            {
				// The converter reads the raw EDD value according to the parameter's type and
				// size. The size is cast to uint, so a size of 4 is passed as 4u.
				var parameterTypeAndSize = _eddService.GetParameterTypeAndSize(idedValueItemReferenceIdentifier, callHandleContext);
				object value = null;

				// When conversion returns false, defaultValue stays null, so the caller sees the
				// same result as for a missing default.
				if (_parameterObjectValueConverter.ConvertRawEddValueToCcsValue(parameterTypeAndSize.Type, (uint)parameterTypeAndSize.Size, defaultValueAttributeResult.Value, out value))
				{
					defaultValue = new DefaultValue(value, new DataQuality(QualityEnum.Good, null));
				}
			}
		}
		catch (ObjectDisposedException)
		{
			// A collaborator disposed during the read is treated as "no default value" instead of
			// an error.
			return null;
		}
		
		return defaultValue;

	}
}
