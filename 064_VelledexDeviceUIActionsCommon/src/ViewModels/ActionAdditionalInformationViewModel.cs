using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.Actions.Interfaces;
using System;

namespace Velledex.DeviceUI.Actions.Common.ViewModels
{
    /// <summary>
    /// View model for the <see cref="IActionAdditionalInformation" /> class.
    /// </summary>
    public class ActionAdditionalInformationViewModel : IActionAdditionalInformation, IDisposable
    {
        #region Private Fields

        private string mActionType;
        private IParameter mParameter;
        private uint mParameterBit;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Gets the action type. And makes sure only the ViewModel can set the value.
        /// </summary>
        /// <value>
        /// The action type.
        /// </value>
        public string ActionType { get => mActionType; private set => mActionType = value; }

        /// <summary>
        /// Gets the linked parameter. And makes sure only the ViewModel can set the value.
        /// </summary>
        /// <value>
        /// The linked parameter.
        /// </value>
        public IParameter Parameter { get => mParameter; private set => mParameter = value; }

        /// <summary>
        /// Gets the parameter bit and makes sure only the ViewModel can set the value.
        /// </summary>
        /// <value>
        /// The parameter bit.
        /// </value>
        public uint ParameterBit { get => mParameterBit; private set => mParameterBit = value; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Sets the additional information.
        /// </summary>
        /// <param name="additionalActionInformation">The additional action information.</param>
        public void SetAdditionalInformation(IAdditionalActionInformation additionalActionInformation)
        {
            // A null argument leaves every property unchanged, so values from an earlier call are
            // kept.
            if (additionalActionInformation != null)
            {
                ActionTypeEnum actionType = additionalActionInformation.GetActionType();
                // The enum name is stored as text, so only GetInformation and callers reading the
                // string see the type.
                ActionType = actionType.ToString();

                ParameterBit = additionalActionInformation.GetParameterBit();

                var linkedParameterResult = additionalActionInformation.GetParameter();
                if (linkedParameterResult != null)
                {
                    // Parameter is only replaced on a successful result; a failed or statusless
                    // lookup keeps any previously set parameter.
                    if (linkedParameterResult.Status != null && linkedParameterResult.Status.IsSuccessful)
                    {
                        Parameter = linkedParameterResult.Data;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the information as string.
        /// </summary>
        /// <returns>String.</returns>
        public string GetInformation()
        {
            string resultString = string.Empty;

            // A null ActionType or Parameter prints as an empty field, because string.Format
            // treats null arguments as empty text.
            resultString = string.Format("==========ACTION ADDITIONAL INFORMATION==========\n\n" +
                "ACTION TYPE: {0}\n\n" +
                "ACTION PARAMETER: {1}\n\n" +
                "ACTION PARAMETER BIT: {2}", ActionType, Parameter, ParameterBit);

            return resultString;
        }

        /// <summary>
        /// Gets the linked parameter label.
        /// </summary>
        /// <returns>The label as <see cref="string" />; or <see cref="string.Empty" /> if not set.</returns>
        public string GetParameterLabel()
        {
            string result = string.Empty;

            // Returns an empty string when no parameter was linked, so callers need not check for
            // null.
            if (Parameter != null)
            {
                var attrResult = Parameter.GetAttribute("Label");
                if (attrResult != null)
                {
                    // Status is read without a null check, unlike the check in
                    // SetAdditionalInformation.
                    if (attrResult.Status.IsSuccessful)
                    {
                        if (attrResult.Data != null)
                        {
                            // The label attribute is converted with ToString, so a non-string
                            // value gives its own text form.
                            result = attrResult.Data.ToString();
                        }
                    }
                }
            }

            return result;
        }

        #endregion Public Methods

        #region IDisposable members

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            // Dispose may be called more than once; each call simply resets the fields again.
            if (disposing)
            {
                try
                {
                    // ActionType becomes empty rather than null, so GetInformation still formats
                    // after disposal.
                    ActionType = string.Empty;
                    Parameter = null;
                    ParameterBit = 0;
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion IDisposable members
    }
}
