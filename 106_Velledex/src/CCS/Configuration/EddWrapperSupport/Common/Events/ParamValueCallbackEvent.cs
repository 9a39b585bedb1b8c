/*
 * Diagnostic event for one parameter value handed to the wrapper. The constructor captures the
 * reference identifier, value, type and size, call context, timing and system id. MakeRootObject
 * turns them into a time-span record that runs from the latency item's start time to its end time
 * and is tagged with the call context's trace ids.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Diagnostics;
using Velledex.CCS.Diagnostics.JSON;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.Events
{
	public class ParamValueCallbackEvent : RootObjectDiagnosticEvent
	{
		private readonly CallContext callContext;
		private readonly LatencyItem elapsed;
		private readonly IdedValueItemReferenceIdentifier identifier;
		private readonly object value;
		private readonly ParameterTypeAndSize typeAndSize;
		/// <summary>
		/// Has no public property and is exposed only through GetId.
		/// </summary>
		private readonly SystemId systemIdentifier;

		public CallContext Context
		{
			get { return callContext; }
		}

		public LatencyItem Elapsed
		{
			get { return elapsed; }
		}

		public IdedValueItemReferenceIdentifier Identifier
		{
			get { return identifier; }
		}

		public object Value
		{
			get { return value; }
		}

		public ParameterTypeAndSize TypeAndSize
		{
			get { return typeAndSize; }
		}

		public ParamValueCallbackEvent(IdedValueItemReferenceIdentifier idReferenceIdentifier, object objectValue, ParameterTypeAndSize parameterTypeAndSize, SystemId wrapperSystemIdentifier,
			CallContext wrapperCallContext, LatencyItem latencyItem)
		{
			callContext = wrapperCallContext;
			elapsed = latencyItem;
			identifier = idReferenceIdentifier;
			value = objectValue;
			typeAndSize = parameterTypeAndSize;
			systemIdentifier = wrapperSystemIdentifier;
		}

		public override RootObject MakeRootObject()
		{
			// Interpolation renders a null Value as an empty string, so the details text still
			// builds when no value is present.
			var details = $"ParamValueCallback for [{Identifier.ToFullString()}], Value [{Value}], Type [{TypeAndSize.Type}], Size [{TypeAndSize.Size}]";
			// The identifier's full string appears in both the title and the details. The span's
			// start and end come from Elapsed, so the latency item should be stopped before this
			// is called.
			return MakeTimeSpanEvent(GetId(), $"ParamValueCallback [{Identifier.ToFullString()}]", "ParamValueCallback", Context.GetTraceIds(), details, Elapsed.StartTime, Elapsed.GetEndTime(), "FDI.Config");
		}

		/// <summary>
		/// Returns the system id supplied by the caller rather than creating one.
		/// </summary>
		public override SystemId GetId()
		{
			return systemIdentifier;
		}
	}


}
