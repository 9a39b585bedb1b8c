/*
 * Gives the modified parameters as single results, says whether any critical or loop warning
 * exists, and supports subscription and disposal.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface IModifiedVariableListHandler : IDisposable, ISubscribable
    {
        bool AnyCriticalOrLoopWarning();
        List<SingleResult<IParameter>> GetModifiedParameterList();
    }
}
