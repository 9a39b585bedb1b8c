using System;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Common
{
    /// <summary>
    ///     Represents action items to be shown on a screen
    /// </summary>
    public class DeviceScreenAction : IDeviceScreenAction
    {
        private readonly Action _action;
        private string _label;
        private bool _enable;
        private DeviceScreenActionKey _actionKey;

        #region Constructor

        /// <summary>
        /// Label and executeAction are required; enable and actionKey are stored as given, and
        /// ActionKey cannot be changed afterwards.
        /// </summary>
        public DeviceScreenAction(string label, bool enable, DeviceScreenActionKey actionKey, Action executeAction)
        {
            if (label == null)
            {
                throw new ArgumentNullException("label");
            }

            if (executeAction == null)
            {
                throw new ArgumentNullException("executeAction");
            }

            // Label and Enable go through their public setters, which can later be reassigned from
            // outside, unlike ActionKey.
            Label = label;
            Enable = enable;
            ActionKey = actionKey;
            _action = executeAction;
        }
        #endregion

        #region IDeviceScreenAction Members

        /// <summary>
        ///     Label for the screen Action
        /// </summary>
        public string Label
        {
            get { return _label; }
            
            set { _label = value; }
        }

        /// <summary>
        ///     Enable to indicate whether action is enabled
        /// </summary>
        public bool Enable
        {
            get { return _enable; }
            
            set { _enable = value; }
        }

        /// <summary>
        ///     ActionKey for the screen Action
        /// </summary>
        public DeviceScreenActionKey ActionKey
        {
            get { return _actionKey; }
    
            private set { _actionKey = value; }
        }

        /// <summary>
        ///     This function is called from UI when the user clicks on deviceScreenAction
        /// </summary>
        public void ExecuteAction()
        {
            // The constructor rejects a null delegate and the field is readonly, so this check
            // always passes.
            if (_action != null)
            {
                // Runs on the caller's thread, and any exception from the delegate reaches the UI
                // caller unhandled.
                _action();
            }
        }

        #endregion
    }
}
