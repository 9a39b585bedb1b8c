namespace Velledex.DeviceUI.Actions.Common.Factories
{
    using System;

    using Velledex.CCS.Client.Interfaces.Specifiers;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.DeviceUI.Actions.Common.ViewModels.ResponseObject;
    using Velledex.DeviceUI.Actions.Interfaces;

    /// <Summary>
    /// The ActionResponseObjectFactory
    /// </Summary>
    public class ActionResponseObjectFactory : IActionResponseObjectFactory
    {
        private ILogger _logger;
        
        /// <Summary>
        /// Initializes a new instance of the <see cref="ActionResponseObjectFactory"/> class.
        /// </Summary>
        /// <param name="logger"> The logger </param>
        public ActionResponseObjectFactory(ILogger logger)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            this._logger = logger;
        }

        /// <Summary>
        /// Finalizes an instance of the <see cref="ActionResponseObjectFactory"/> class.
        /// </Summary>
        ~ActionResponseObjectFactory()
        {
            // Clearing a field in a finalizer has no effect on collection; the logger is owned by
            // the caller and is not disposed here.
            this._logger = null;
        }

        /// <summary>
        /// The create action response object.
        /// </summary>
        /// <param name="actionSpecifier">
        /// The uid request specifier.
        /// </param>
        /// <returns>
        /// The <see cref="IActionResponseObject"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException"></exception>
        public IActionResponseObject CreateActionResponseObject(BaseActionSpecifier actionSpecifier)
        {
            if (actionSpecifier != null)
            {
                // A selection request and a uid request both produce a selection list, one from
                // its selections and one from its buttons.
                if (actionSpecifier is SelectionRequestSpecifier)
                {
                    return new SelectionItemViewModel(this._logger, (actionSpecifier as SelectionRequestSpecifier).Selections);
                }

                // A uid request reaches this overload only as a button list; the full uid view
                // comes from the three-argument overload.
                if (actionSpecifier is UidRequestSpecifier)
                {
                    return new SelectionItemViewModel(this._logger, (actionSpecifier as UidRequestSpecifier).Buttons);
                }

                // The local input view starts from the specifier's initial value.
                if (actionSpecifier is InputLocalRequestSpecifier)
                {
                    return new InputLocalVariableViewModel(this._logger, (actionSpecifier as InputLocalRequestSpecifier).InitialValue);
                }
            }
            else
            {
                throw new ArgumentNullException("actionSpecifier");
            }

            // Unsupported specifier types, including delay requests, return null rather than
            // throwing, unlike the response factory.
            return null;
        }

        /// <summary>
        /// The create action response object.
        /// </summary>
        /// <param name="actionSpecifier">
        /// The action specifier.
        /// </param>
        /// <param name="actionResponseObjectCallBack">
        /// The action response object call back.
        /// </param>
        /// <returns>
        /// The <see cref="IActionResponseObject"/>.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// </exception>
        public IActionResponseObject CreateActionResponseObject(BaseActionSpecifier actionSpecifier, IActionResponseObjectCallBack actionResponseObjectCallBack)
        {
            if (actionSpecifier != null)
            {
                if (actionResponseObjectCallBack != null)
                {
                    // Only delay requests need the callback, which the delay view uses with the
                    // specifier's time; other types give null even with a valid callback.
                    if (actionSpecifier is DelayRequestSpecifier)
                    {
                        return new DelayRequestViewModel(_logger, actionResponseObjectCallBack, (actionSpecifier as DelayRequestSpecifier).Time);
                    }
                }
                else
                {
                    throw new ArgumentNullException("actionResponseObjectCallBack");
                }
            }
            else
            {
                throw new ArgumentNullException("actionSpecifier");
            }
            return null;
        }

        /// <summary>
        /// The create action response object.
        /// </summary>
        /// <param name="actionSpecifier">
        /// The action specifier.
        /// </param>
        /// <param name="sendCommand">
        /// The send command.
        /// </param>
        /// <param name="actionItemFactory">
        /// The action item factory.
        /// </param>
        /// <returns>
        /// The <see cref="IActionResponseObject"/>.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// </exception>
        public IActionResponseObject CreateActionResponseObject(BaseActionSpecifier actionSpecifier, System.Windows.Input.ICommand sendCommand, IActionItemFactory actionItemFactory)
        {
            if (actionSpecifier != null)
            {
                if (sendCommand != null)
                {
                    if (actionItemFactory != null)
                    {
                        // A uid request here becomes a full uid view that gets the send command
                        // and the item factory, so it can build its own nested items.
                        if (actionSpecifier is UidRequestSpecifier)
                        {
                            return new UidRequestViewModel(_logger, sendCommand, actionItemFactory, actionSpecifier as UidRequestSpecifier);
                        }
                    }
                    else
                    {
                        throw new ArgumentNullException("actionItemFactory");
                    }
                }
                else
                {
                    throw new ArgumentNullException("sendCommand");
                }
            }
            else
            {
                throw new ArgumentNullException("actionSpecifier");
            }
            // Reached for every specifier type other than a uid request once all three arguments
            // are non-null.
            return null;
        }
    }
}
