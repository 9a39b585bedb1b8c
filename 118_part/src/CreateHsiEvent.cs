/*
 * Captures the specifier, trace context and latency of one HSI creation, then turns them into a
 * diagnostic time-span event keyed by the HSI's Sid; GetId yields that same Sid.
 */
using Velledex.CCS.HsiServices.Interfaces;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Diagnostics;
using Velledex.CCS.Diagnostics.JSON;
using Velledex.CCS.Communication.Common.Interfaces;
using System;

namespace Velledex.CCS.Communication.Common.Implementation;



public class CreateHsiEvent : RootObjectDiagnosticEvent
{
  private readonly HsiInstanceSpecifier _hsiInstanceSpecifier;
  private readonly CallContext _callContext;
  private readonly LatencyItem m_lltem;

  public HsiInstanceSpecifier Specifier
  {
	  get
	  {
		  return this._hsiInstanceSpecifier;
	  }
  }

  public CallContext TraceContext
  {
	  get
	  {
		  return this._callContext;
	  }
  }

  public LatencyItem Latency
  {
	  get
	  {
		  return this.m_lltem;
	  }
  }

  /// <summary>
  /// No null checks: a null argument fails only later, when MakeRootObject or GetId reads it.
  /// </summary>
  public CreateHsiEvent(HsiInstanceSpecifier hsiInstanceSpecifier, CallContext callContext, LatencyItem lItem)
  {
	  this._hsiInstanceSpecifier = hsiInstanceSpecifier;
	  this._callContext = callContext;
	  this.m_lltem = lItem;
  }

  public override RootObject MakeRootObject()
  {
	  string data = string.Format("Type Type [{0}]", this.Specifier.HsiProviderType);
	  // The span runs from the latency item's start time to its computed end time; the Sid serves
	  // as both event id and title.
	  return base.MakeTimeSpanEvent(new SystemId(this.Specifier.HsiSid.Sid), "Create Hsi [" + this.Specifier.HsiSid.Sid + "]", "Create Hsi", this.TraceContext.GetTraceIds(), data, this.Latency.StartTime, this.Latency.GetEndTime(), "Comm");
  }

  public override SystemId GetId()
  {
	  // Matches the id MakeRootObject gives the event.
	  return new SystemId(this.Specifier.HsiSid.Sid);
  }
}
