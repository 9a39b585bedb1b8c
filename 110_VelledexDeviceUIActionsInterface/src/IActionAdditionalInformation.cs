/*
 * Declares members for reading an action's type, parameter, parameter bit, parameter label and
 * information text, and for setting an IAdditionalActionInformation on it.
 */
using Velledex.CCS.Client.Interfaces;
namespace Velledex.DeviceUI.Actions.Interfaces
{
    using System;

    public interface IActionAdditionalInformation : IDisposable
    {
        string ActionType { get; }
        void SetAdditionalInformation(IAdditionalActionInformation additionalActionInformation);

        IParameter Parameter { get; }

        string GetInformation();
        uint ParameterBit { get; }
        string GetParameterLabel();
    }
}
