/*
 * Creates Fdi user settings from a user's call context and a UIP Guid.
 */
using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
using Fdi.Frame;
namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
	public interface IUserSettingsFactory
	{
		IUserSettings CreateUserSettings(CallContext userCallContext, Guid uipId);
	}
}
