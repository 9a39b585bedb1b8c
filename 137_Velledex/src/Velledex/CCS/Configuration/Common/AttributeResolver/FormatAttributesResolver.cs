/*
 * Resolves one format-string attribute for a device-description variable, the attribute being
 * fixed by the subclass constructor, by combining it with the variable's type, size, date style
 * and time format from a single EDD service request. GetAttributes requests these five attributes
 * through GetEddServiceAttributeResults and passes each result through the base error handler.
 * Time-like types go to GetTimeFormat. Other types use the fetched format when it succeeded, and
 * otherwise fall back to GetUndefinedFormat, which subclasses may override with their own
 * defaults. The chosen string is wrapped in a new result under the subclass's attribute name and
 * expanded through CreateMultipleResults.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    public abstract class FormatAttributesResolver : AttributeResolver
    {
        #region Private Readonly Fields

        /// <summary>
        /// Set once by the subclass constructor. It decides which format attribute is requested,
        /// which entry the format lookup reads, which name the returned result carries, and which
        /// of GetUndefinedFormat's Float and Double cases applies.
        /// </summary>
        private readonly AttributeNameEnum _attributeName;

        #endregion

        #region Constructor

        /// <summary>
        /// Sets up a FormatAttributesResolver object for use
        /// </summary>
        /// <param name="eddService">FDI Edd Service to use</param>
        /// <param name="errorHandlerLocator">Error handler locator to get error handlers from</param>
        /// <param name="logger">Logger instance</param>
        /// <param name="attributeName">Type of format</param>
        /// <exception cref="ArgumentNullException">If eddService is null</exception>
        protected FormatAttributesResolver(IEddService eddService, IAttributeValueErrorHandlerLocator errorHandlerLocator, ILogger logger, AttributeNameEnum attributeName)
            : base(eddService, errorHandlerLocator, logger)
        {
            _attributeName = attributeName;
        }

        #endregion
        
        #region Methods

        /// <inheritdoc />
        public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            string retVal = string.Empty;
            VariableTypeEnum type;
            // The list is materialized so that error handling runs once per result and every later
            // lookup, including those in GetTimeFormat, searches the same list.
            List<AttributeResult> allResults = GetEddServiceAttributeResults(attributesSpecifier, context).Select(HandleAttributeResultError).ToList();

            AttributeResult typeResult = null, formatResult = null;

            // A failure in either lookup is only logged. The affected result stays null and is
            // dealt with by the null check below.
            try
            {
                typeResult = FetchAttribute(allResults, AttributeNameEnum.VariableType, false);
                formatResult = FetchAttribute(allResults, _attributeName, true);
            }
            catch (Exception e)
            {
                var logEntry = new LogEntry("FormatAttributesResolver::GetAtributes() calling FetchAttribute() failed.", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", e);
                Logger.Log(logEntry);
            }

            if (typeResult is null || formatResult is null)
            {
                // Without a variable type no format can be chosen, so the exception carries the
                // status attached to the format attribute's entry.
                if (typeResult is null)
                {
                    throw new StatusException(
                        allResults.First(rslt => rslt.AttributeName == _attributeName).Status,
                        $"FormatAttributesResolver::GetAttributes() failed to get attribute {_attributeName}");
                }

                // The type is known but the format is missing. Time-like types still get a
                // style-derived format, with no format result passed in, and other types get the
                // subclass default, e.g. an Integer gets "d".
                type = (VariableTypeEnum) typeResult.Value;

                switch (type)
                {
                    case VariableTypeEnum.DateTime:
                    case VariableTypeEnum.TimeValue:
                    case VariableTypeEnum.Duration:
                    case VariableTypeEnum.Time:
                        retVal = GetTimeFormat(allResults, type, null);
                        break;
                    default:
                        // TimeValueWithSeconds is not among the time-like cases above, so it
                        // reaches this branch and receives whatever the subclass's
                        // GetUndefinedFormat returns.
                        retVal = GetUndefinedFormat(type, _attributeName);
                        break;
                }

                var missingLogEntry = new LogEntry($"FormatAttributesResolver::GetAttributes() doesn't get {_attributeName} for variable in {type}. Use default value instead.", TraceEventType.Warning);
                Logger.Log(missingLogEntry);
            }
            else
            {
                type = (VariableTypeEnum) typeResult.Value;

                switch (type)
                {
                    case VariableTypeEnum.DateTime:
                    case VariableTypeEnum.TimeValue:
                    case VariableTypeEnum.Duration:
                    case VariableTypeEnum.Time:
                        retVal = GetTimeFormat(allResults, type, formatResult);
                        break;
                    default:
                        // A Default status is treated like a missing value and replaced by the
                        // built-in default, without the warning that a failed status produces
                        // below.
                        if (formatResult.Status.StatusData is CommonStatus status && status == CommonStatus.Default)
                        {
                            retVal = GetUndefinedFormat(type, _attributeName);
                        }
                        else if (formatResult.Status.IsSuccessful)
                        {
                            // Convert.ToString turns a null value into an empty string.
                            retVal = Convert.ToString(formatResult.Value);
                        }
                        else
                        {
                            retVal = GetUndefinedFormat(type, _attributeName);
                            var logEntry = new LogEntry($"FormatAttributesResolver::GetAttributes() failed to get {_attributeName} successfully. Use default value instead.", TraceEventType.Warning);
                            Logger.Log(logEntry);
                        }
                        break;
                }
            }

            // Every path that does not throw ends here with a newly constructed status, not the
            // status of any fetched attribute, once a format or fallback has been chosen.
            AttributeResult result = new AttributeResult(new ConfigurationStatus(), retVal, _attributeName);
            return CreateMultipleResults(attributesSpecifier, result);
        }

        /// <summary>
        /// Gets the undefined format for this attribute
        /// </summary>
        /// <returns>Undefined format string</returns>
        protected virtual string GetUndefinedFormat(VariableTypeEnum variableType, AttributeNameEnum attributeName)
        {
            // The Float and Double guards test the field rather than the attributeName parameter.
            // For example, a Float resolved for DisplayFormat gets "12.5g", for EditFormat gets
            // "12.5f", and for any other attribute falls through to the empty string.
            switch (variableType)
            {
                case VariableTypeEnum.Float when _attributeName == AttributeNameEnum.DisplayFormat:
                    return "12.5g";
                case VariableTypeEnum.Float when _attributeName == AttributeNameEnum.EditFormat:
                    return "12.5f";
                case VariableTypeEnum.Double when _attributeName == AttributeNameEnum.DisplayFormat:
                    return "18.8g";
                case VariableTypeEnum.Double when _attributeName == AttributeNameEnum.EditFormat:
                    return "18.8f";
                case VariableTypeEnum.Integer:
                    return "d";
                case VariableTypeEnum.UnsignedInteger:
                    return "u";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Gets the time format specific to AttributeNameEnum.VariableSize
        /// </summary>
        /// <param name="errorHandledResults">AttributeResult IEnumerable with error handling handled results</param>
        /// <param name="variableType">Type of the variable</param>
        /// <param name="formatAr">AttributeResult that was gotten back from the FormatAttributesResolver's attribute fetch call</param>
        /// <returns>The time format</returns>
        private string GetTimeFormat(IReadOnlyCollection<AttributeResult> errorHandledResults, VariableTypeEnum variableType, AttributeResult formatAr)
        {
            string retVal;
            // Date style takes priority: if it was fetched successfully, its value becomes the
            // format regardless of the other attributes.
            AttributeResult dateStyleResult = FetchAttribute(errorHandledResults, AttributeNameEnum.DateStyle, true);
            AttributeResult timeStyleResult = FetchAttribute(errorHandledResults, AttributeNameEnum.TimeFormat, true);
            if (dateStyleResult.Status.IsSuccessful)
            {
                retVal = Convert.ToString(dateStyleResult.Value);
            }
            else if (timeStyleResult.Status.IsSuccessful)
            {
                // With a successful time format but no date style, the fetched format attribute is
                // used. When that attribute is absent, as on the path where the format lookup
                // returned null, or has failed, "12.5g" is used instead.
                if (formatAr is null || !formatAr.Status.IsSuccessful)
                {
                    retVal = "12.5g";
                }
                else
                {
                    retVal = Convert.ToString(formatAr.Value);
                }
            }
            else
            {
                // Neither style is available, so a strftime-style pattern is picked from the
                // variable type alone.
                switch (variableType)
                {
                    case VariableTypeEnum.DateTime:
                        retVal = "%F %T";
                        break;
                    case VariableTypeEnum.TimeValue:
                    case VariableTypeEnum.Duration:
                        retVal = "%T";
                        break;
                    // A Time variable whose size exceeds 4 gets date plus time, e.g. size 8 gives
                    // "%F %T" while size 4 gives "%T". Convert.ToUInt32 turns a null size value
                    // into 0, which selects "%T".
                    case VariableTypeEnum.Time when Convert.ToUInt32(FetchAttribute(errorHandledResults, AttributeNameEnum.VariableSize, false).Value) > 4:
                        retVal = "%F %T";
                        break;
                    case VariableTypeEnum.Time:
                        retVal = "%T";
                        break;
                    default:
                        retVal = string.Empty;
                        break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Retrieves the AttributeResults of the EddService GetAttributes call for the attributes that are needed by all individual format resolvers
        /// All FormatResolvers need the Format, Type, TimeStyle, and DateStyle.
        /// </summary>
        /// <param name="attributesSpecifier">DD item attribute specifier</param>
        /// <param name="context">Fdi context</param>
        /// <returns>An AttributeResult IEnumberable returned from the GetAttributes call on the EddService</returns>
        private IEnumerable<AttributeResult> GetEddServiceAttributeResults(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            IEnumerable<AttributeResult> attrResults;

            // All five attributes are requested together so that one service call covers the
            // format, its type-dependent fallbacks and the inputs GetTimeFormat needs.
            var attributeSpecifiers =
                new List<AttributeSpecifier>
                {
                    new AttributeSpecifier(AttributeNameEnum.VariableType),
                    new AttributeSpecifier(AttributeNameEnum.VariableSize),
                    new AttributeSpecifier(_attributeName),
                    new AttributeSpecifier(AttributeNameEnum.TimeFormat),
                    new AttributeSpecifier(AttributeNameEnum.DateStyle)
                };

            try
            {
                // Keeps the caller's item reference and context but replaces the caller's
                // attribute list with the fixed set above.
                EddAttributesSpecifier eddAttributesSpecifier = new EddAttributesSpecifier(
                            attributesSpecifier.DdItemReferenceIdentifier,
                            attributeSpecifiers,
                            context);
                attrResults = EddService.GetAttributes(eddAttributesSpecifier);
            }
            catch (ObjectDisposedException)
            {
                // A disposed service yields a single VariableType result with an ObjectDisposed
                // status and a null value. Callers therefore receive a list to run through error
                // handling rather than the exception.
                var errorResult =
                    new AttributeResult(new ConfigurationStatus(CommonStatus.ObjectDisposed), null, AttributeNameEnum.VariableType);
                attrResults = new List<AttributeResult>
                {
                    errorResult
                };
            }

            return attrResults;
        }

        #endregion

    }
}
