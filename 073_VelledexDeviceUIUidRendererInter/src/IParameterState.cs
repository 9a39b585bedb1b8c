/*
 * Tracks a parameter's primary and secondary states, each with an information string, and offers
 * setters, a refresh from a value attribute and a modified flag, and a revert.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    using CCS.Common.Data.ValueData;
    using System;

    public interface IParameterState : IDynamicItem,
        IDisposable
    {
        ParameterStateEnum State { get; }

        ParameterStateEnum SecondaryState { get; }

        string StateInformation { get; }

        string SecondaryStateInformation { get; }

        void SetInformation(string data);

        void SetSecondaryStateInformation(string data);

        void SetState(ParameterStateEnum state);

        void SetSecondaryQuality(QualityEnum secondaryQuality);

        /// <summary>
        /// Sets the state and the secondary quality in one call, with the value attribute passed
        /// alongside.
        /// </summary>
        void SetState(ParameterStateEnum state,
                      QualityEnum secondaryQuality, IAttributeViewModel valueAttribute);

        void RefreshState(IAttributeViewModel value, bool isParameterModified);

        void RevertState();
    }
}
