/*
 * Wraps three small helpers. The first is a sub-operation whose end-of-run step discards pending
 * configuration changes; it turns the outcome or any exception into a one-element sequence of
 * Status values, so callers always get a status back. The second is an immutable generic
 * three-item tuple with value equality. The third is a mutable holder for a single object.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;

public class AbortEditSubOperation : ResultOperationBase<Status>
{
    private readonly IConfigurationOperations configurationOperations;
    private readonly ILogger logger;

    public AbortEditSubOperation(IConfigurationOperations configurationOperations, ILogger logger)
    {
        this.configurationOperations = configurationOperations;
        this.logger = logger;
    }

    public override IAsyncResult BeginEndRun(CallContext context, AsyncCallback callback, object state)
    {
        // The end-of-run step starts discarding the view's pending changes; CompleteEndRun
        // must receive the IAsyncResult returned here.
        return configurationOperations.BeginDiscardChanges(context, callback, state);
    }

    /// <summary>
    /// Failures are logged and returned as statuses rather than rethrown. A StatusException yields
    /// its own Status. Any other exception yields a generic ErrorRunFailure error status. The
    /// StatusException catch has to come before the general one.
    /// </summary>
    public override IEnumerable<Status> CompleteEndRun(IAsyncResult asyncResult)
    {
        try
        {
            return new Status[] { configurationOperations.EndDiscardChanges(asyncResult) };
        }
        catch (StatusException e)
        {
            var entry = new LogEntry("Abort edit sub operation EndRun() ended unsuccessfully with StatusException.", new[] { "General", "Information Model" }, null, TraceEventType.Error);
            // The sub-operation instance and the exception are attached as extended properties, so
            // the log entry carries both.
            entry.ExtendedProperties.Add("SubOperation", this);
            entry.ExtendedProperties.Add("Exception", e);
            logger.Log(entry);
            return new[] { e.Status };
        }
        catch (Exception e)
        {
            var entry = new LogEntry("Unhandled exception occurred while executing EndRun() for abort edit sub operation.", new[] { "General", "Information Model" }, null, TraceEventType.Error);
            entry.ExtendedProperties.Add("SubOperation", this);
            entry.ExtendedProperties.Add("Exception", e);
            logger.Log(entry);
            return new[] { new Status(StatusCodes.InformationModelStatus.ErrorRunFailure, StatusType.Error, false) };
        }
    }
}

internal sealed class PageTuple<T0, T1, T2>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly T0 m_Item0;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly T1 m_Item1;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly T2 m_Item2;

	public T0 PageMode
	{
		get
		{
			return m_Item0;
		}
	}

	public T1 PageNumber
	{
		get
		{
			return m_Item1;
		}
	}

	public T2 Xml
	{
		get
		{
			return m_Item2;
		}
	}

	[DebuggerHidden]
	public PageTuple(T0 Item0, T1 Item1, T2 Item2)
	{
		m_Item0 = Item0;
		m_Item1 = Item1;
		m_Item2 = Item2;
	}

	[DebuggerHidden]
	public override bool Equals(object value)
	{
		if (value == null)
		{
			return false;
		}
		// The "as" cast gives null for any other type, including a PageTuple with different type
		// arguments, so such values compare unequal.
		PageTuple<T0, T1, T2> other = value as PageTuple<T0, T1, T2>;
		if (other == null)
		{
			return false;
		}
		// No == operator is defined, so this is a reference check that skips the item comparisons
		// for the same instance.
		if (this == other)
		{
			return true;
		}
		if (EqualityComparer<T0>.Default.Equals(m_Item0, other.m_Item0) && EqualityComparer<T1>.Default.Equals(m_Item1, other.m_Item1))
		{
			return EqualityComparer<T2>.Default.Equals(m_Item2, other.m_Item2);
		}
		return false;
	}

	[DebuggerHidden]
	public override int GetHashCode()
	{
		// Each item's hash is folded in by multiplying the running value by the same constant and
		// adding, so item order matters. It uses the same default comparers as Equals, so equal
		// tuples hash equally.
		return ((unchecked(-890051525 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(m_Item0)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(m_Item1)) * -1521134295 + EqualityComparer<T2>.Default.GetHashCode(m_Item2);
	}

	[DebuggerHidden]
	public override string ToString()
	{
		// Doubled braces print literal braces, and null items print as empty text. For example,
		// (1, 2, "a") gives "{ PageMode = 1, PageNumber = 2, Xml = a }".
		return string.Format((IFormatProvider)null, "{{ PageMode = {0}, PageNumber = {1}, Xml = {2} }}", new object[3]
		{
			m_Item0 != null ? m_Item0.ToString() : null,
			m_Item1 != null ? m_Item1.ToString() : null,
			m_Item2 != null ? m_Item2.ToString() : null
		});
	}
}
/// <summary>
/// Holds one object and lets any caller read or replace it.
/// </summary>
public class ValueHolder
{
	private object m_value;

	public object Value
	{
		get
		{
			return m_value;
		}
        set
        {
            m_value = value;
        }
	}
}
