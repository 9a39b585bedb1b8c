/*
 * Named trace detail levels, declared with the Flags attribute.
 */
using System;
using Velledex.CCS.UipHosting.UipRenderer.Common;
namespace Velledex.CCS.UipHosting.UipRenderer.Common
{
	[Flags]
	public enum UipTraceLevel
	{
		Critical,
		Error,
		Information,
		None,
		Verbose,
		Warning
	}
}
