/*
 * Answers the EDD wrapper's requests for a parameter value. GetValue turns the wrapper reference
 * into a full value reference identifier, prefixed by the workspace's block instance and device
 * when there is one, and records it as a dependency of the current call. It reads the value from
 * the call context and falls back to a blocking fetch through the workspace director. A value that
 * is found is converted for the wrapper and returned with its type and size, and a timed
 * diagnostic event is recorded.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.DefaultValueRule;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Attributes;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Events;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Items;
using Velledex.CCS.Configuration.EddWrapperSupport.Values;
using Velledex.CCS.Configuration.EddWrapperXP.Common.Interfaces.EddWrapper;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Diagnostics;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.ParamValueCallback
{
	public class ParamValueCallback: global::EddWrapper.IParamValueCallback
	{

		private readonly IWorkspaceDirector _workspaceDirector;
		private readonly ILogger _logger;
		private readonly IEddWrapperItemTypeResolver _eddWrapperItemTypeResolver;
		private readonly IDefaultValueRule _defaultValueRule;
		private readonly IEddService _eddService;

		private readonly WrapperSupportValueConverter _valueConverter;

		/// <summary>
		/// Rejects every null dependency and creates its own value converter.
		/// </summary>
		public ParamValueCallback(IWorkspaceDirector workspaceDirector, ILogger logger, IEddWrapperItemTypeResolver eddWrapperItemTypeResolver, IDefaultValueRule defaultValueRule, IEddService eddService)
		{
			if (workspaceDirector == null)
			{
				throw new System.ArgumentNullException("workspaceDirector");
			}
			if (logger == null)
			{
				throw new System.ArgumentNullException("logger");
			}
			if (eddWrapperItemTypeResolver == null)
			{
				throw new System.ArgumentNullException("eddWrapperItemTypeResolver");
			}
			if (defaultValueRule == null)
			{
				throw new System.ArgumentNullException("defaultValueRule");
			}
			if (eddService == null)
			{
				throw new System.ArgumentNullException("eddService");
			}
			_workspaceDirector = workspaceDirector;
			_logger = logger;
			_eddWrapperItemTypeResolver = eddWrapperItemTypeResolver;
			_valueConverter = new WrapperSupportValueConverter();
			_defaultValueRule = defaultValueRule;
			_eddService = eddService;

			var logEntry = new LogEntry("ParamValueCallback created", new List<string>{"General", "LifetimeManagement"}, null, TraceEventType.Information);
			_logger.Log(logEntry);
		}

		public int GetValue(Velledex.CCS.Configuration.EddWrapper.Interop.WrapperReference param, WrapperWorkspaceInformation wsInfo, out ParamType type, out ushort size, out WrapperValueArgument outputValue)
		{
			// -2006 is the result on every failure path: no reference keys, no value obtained, or
			// an exception. Only a converted value sets 0, and the outputs stay zero or null
			// otherwise.
			var returnValue = -2006;
			type = 0;
			outputValue = null;
			size = 0;
			
			var context = _workspaceDirector.CallContextManager.GetCallContext(wsInfo.callHandle);
			// A unique marker is pushed here and popped at the end. The pop sits after the catch,
			// so it also runs when the body throws.
			context.Context.Context.Push("FDI:PVC:" + System.Guid.NewGuid());
			try
			{
				var referenceLength = param.GetReferenceKeyCount();

				var resolvedItemType = param.GetResolvedItemType();

				var resolvedItemTypeEnum = _eddWrapperItemTypeResolver.ResolveItemType(resolvedItemType);

				var referenceIdentifierBuilder = new ReferenceIdentifierBuilder();

				// With no key rows, nothing is looked up and -2006 is returned.
				if (referenceLength > 0)
				{
					var variableList = new List<ReferenceIdentifierElement>();

					// A nonzero block instance puts the block element and then the device element
					// from the EDD service ahead of the key rows. For example, two key rows with a
					// block instance give four elements.
					if (wsInfo.BlockInstance != 0)
					{

						var blockInfo = _eddService.GetBlockInfo(wsInfo.BlockInstance, context.Context);

						var blockReferenceKey = new ReferenceIdentifierElement(ItemTypeEnum.BlockInstance, blockInfo.Item1);
						var deviceReferenceKey = new ReferenceIdentifierElement(ItemTypeEnum.Device, blockInfo.Item2);

						variableList.Add(blockReferenceKey);
						variableList.Add(deviceReferenceKey);
					}

					// Each key row adds one element with its item type resolved, in the order the
					// wrapper reports the rows.
					for (uint i=0; i < referenceLength; i++)
					{
						uint reference = 0;
						ItemType itemType = default(ItemType);
						param.GetReferenceKeyRow(i, out reference, out itemType);

						var referenceElement = new ReferenceIdentifierElement(_eddWrapperItemTypeResolver.ResolveItemType(itemType), reference);
						variableList.Add(referenceElement);
					}

					var valueAccessKey = new CompoundKey(variableList);
					var attributeAccessKey = new CompoundKey(variableList);

					var identifier = referenceIdentifierBuilder.MakeFullValueReferenceIdentifier(resolvedItemTypeEnum, attributeAccessKey, valueAccessKey);

					var latencyItem = new LatencyItem();
					latencyItem.Start();

					// The dependency is recorded before the lookup, so it is noted even when no
					// value is found or a later step throws.
					context.DependencyRecorder.RecordDependency(identifier);

					var value = context.GetValue(identifier);
									
					if (value == null)
					{
						var valueSpecifier = new GetValueSpecifier(identifier, context.Workspace.WorkspaceHandle, context.Context.Context);
						// Begin is given an empty callback and End is called right away, so this
						// blocks until the unscaled value arrives.
						var asyncResult = _workspaceDirector.BeginGetUnscaledValue(valueSpecifier, context.Context, result => { }, null);
						var unscaledValue = _workspaceDirector.EndGetUnscaledValue(asyncResult);

						// A usable, non-default value is taken as is and not stored in the call
						// context.
						if (unscaledValue.Quality.IsUsable && !unscaledValue.Quality.IsDefault)
						{
							value = unscaledValue.Data;
						}
						else
						{
							// Default or unusable values go through the default value rule. When
							// the rule accepts a value, it is also stored in the call context.
							if (_defaultValueRule.ShouldSendToEddEngine(unscaledValue))
							{
								value = unscaledValue.Data;
								context.SetValue(identifier, value);
							}

							if (value == null)
							{
								// The warning carries the value's quality as an extended property.
								var logDebug = new LogEntry($"Unable to retrieve value for [{identifier.ToFullString()}]", TraceEventType.Warning);
								logDebug.ExtendedProperties.Add("Quality", unscaledValue.Quality);
								_logger.Log(logDebug);
							}
						}
					}

					if (value != null)
					{
						// Type and size come from the EDD service for the identifier, not from the
						// value itself.
						var parameterTypeAndSize = _eddService.GetParameterTypeAndSize(identifier, context.Context);

						var variableTypeValueResolver = new VariableTypeValueResolver();
						type = variableTypeValueResolver.ResolveVariableTypeEnum(parameterTypeAndSize.Type);
						size = parameterTypeAndSize.Size;

						_valueConverter.ConvertToWrapperValue(value, out outputValue);
						
						
						returnValue = 0;
						// Latency is stopped only on success. The recorded span runs from before
						// the dependency record to after the conversion.
						latencyItem.Stop();
						DiagnosticCollector.StaticRecord(_workspaceDirector.View.SystemId.ToString(), new ParamValueCallbackEvent(identifier, value, parameterTypeAndSize, _workspaceDirector.View.SystemId, context.Context.Context, latencyItem));
					}
				}
			}
			catch (System.Exception ex)
			{
				// The exception is logged with the wrapper reference and turned into the error
				// code instead of reaching the wrapper.
				var logEntry = new LogEntry($"An exception was thrown in ParamValueCallback.GetValue() while trying to resolve itemid = {param}", TraceEventType.Warning);
				logEntry.ExtendedProperties.Add("Exception", ex);
				_logger.Log(logEntry);
				returnValue = -2006;
			}

			context.Context.Context.Pop();
			return returnValue;
		}
	}
}
