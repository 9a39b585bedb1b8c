/*
 * Exposes a delegate through its Target property.
 */
using System;
using Velledex.CCS.UipHosting.UipRenderer.Common.Events;
namespace Velledex.CCS.UipHosting.UipRenderer.Common.Events
{
	public interface IDelegateReference
	{
		Delegate Target { get; }
	}
}
