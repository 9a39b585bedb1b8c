/*
 * Builds action responses, response objects, parameter view models and uid renderers by handing
 * each request to an inner collaborator and turning any exception it throws into an error log
 * entry and a null result. The response factory and the response object factory are created here
 * from the logger. The parameter view model factory, the renderer bootstrapper and the host
 * services are injected. Every create method first checks its arguments and throws
 * ArgumentNullException for a null one. Dispose clears the collaborator references. After that,
 * each create method still checks its arguments but skips its inner call and returns null without
 * logging.
 */
namespace Velledex.DeviceUI.Actions.Common.Factories
{
    using System;
    using System.Diagnostics;

    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Client.Interfaces.Specifiers;
    using Velledex.CCS.Common.Actions;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.DeviceUI.Actions.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Common;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    /// <Summary>
    /// Common factory for uids, responses and objects
    /// </Summary>
    public class ActionItemFactory : IActionItemFactory
    {
        /// <summary>
        /// Used for the error entries written by every create method and also passed on to the
        /// renderer bootstrapper; Dispose sets it to null, so failures after disposal go unlogged.
        /// </summary>
        private ILogger _logger;

        /// <summary>
        /// Not injected: the constructor builds it from the logger; it maps a callback's interface
        /// type to a concrete response and throws ArgumentException for unsupported types.
        /// </summary>
        private IActionResponseFactory _actionResponseFactory;

        /// <summary>
        /// Also built in the constructor; it returns null for specifier types it does not handle,
        /// so a null result from the wrappers below is not always an error.
        /// </summary>
        private IActionResponseObjectFactory _actionResponseObjectFactory;

        private IRendererBootstrapper _rendererBootstrapper;

        private IParameterViewModelFactory _parameterViewModelFactory;

        /// <summary>
        /// Shared with every parameter view model as its sub-window launch callback and passed to
        /// the renderer bootstrapper for each uid renderer.
        /// </summary>
        private IHostServices _hostServices;

        /// <summary>
        /// Readonly, so Dispose leaves it in place while the other references are cleared.
        /// </summary>
        private readonly IRendererBehavior _rendererBehavior;

        /// <Summary>
        /// Initializes a new instance of the <see cref="ActionItemFactory"/> class
        /// </Summary>
        /// <param name="logger">
        /// The logger
        /// </param>
        /// <param name="rendererBootstrapper">
        /// The renderer bootstrapper
        /// </param>
        /// <param name="parameterViewModelFactory">
        /// The parameter view model factory
        /// </param>
        /// <param name="hostServices">
        /// The host services
        /// </param>
        /// <param name="rendererBehavior"> Render behavior </param>
        public ActionItemFactory(
            ILogger logger,
            IRendererBootstrapper rendererBootstrapper,
            IParameterViewModelFactory parameterViewModelFactory,
            IHostServices hostServices,
            IRendererBehavior rendererBehavior)
        {
            // Dependencies are checked in parameter order and the first null one throws, so no
            // collaborator field is null until Dispose runs.
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (rendererBootstrapper == null)
            {
                throw new ArgumentNullException("rendererBootstrapper");
            }

            if (parameterViewModelFactory == null)
            {
                throw new ArgumentNullException("parameterViewModelFactory");
            }

            if (hostServices == null)
            {
                throw new ArgumentNullException("hostServices");
            }
            
            if (rendererBehavior == null)
            {
                 throw new ArgumentNullException("rendererBehavior");
            }

            this._logger = logger;
            this._rendererBootstrapper = rendererBootstrapper;
            this._parameterViewModelFactory = parameterViewModelFactory;
            this._hostServices = hostServices;
            // Both inner factories receive the same logger, already checked non-null above, so
            // their own logger checks cannot fail here.
            this._actionResponseFactory = new ActionResponseFactory(logger);
            this._actionResponseObjectFactory = new ActionResponseObjectFactory(logger);
            this._rendererBehavior = rendererBehavior;
        }

        /// <Summary>
        /// Disposes of the responses and objects
        /// </Summary>
        public void Dispose()
        {
            // The work is in the private overload with disposing set to true; this class has no
            // finalizer that would call it with false.
            this.Dispose(true);
        }

        /// <summary>
        /// Creates an Action Response
        /// </summary>
        /// <param name="responseCallback"> The callback method </param>
        /// <returns> An instance of <see cref="IActionResponse" /> </returns>
        public IActionResponse CreateActionResponse(object responseCallback)
        {
            // Stays null if Dispose has cleared the inner factory or if the inner call throws.
            IActionResponse actionResponse = null;

            if (responseCallback != null)
            {
                if (this._actionResponseFactory != null)
                {
                    // An unsupported callback type makes the inner factory throw
                    // ArgumentException; it is caught here and logged, so, for example, a callback
                    // implementing none of the four handled callback interfaces yields null rather
                    // than an exception.
                    try
                    {
                        actionResponse = this._actionResponseFactory.CreateActionResponse(responseCallback);
                    }
                    catch (Exception e)
                    {
                        if (this._logger != null)
                        {
                            this._logger.Log(
                                new LogEntry(
                                    string.Format(
                                        "[{0}] An exception occurred while creating Action response. \nException: {1}.",
                                        this.GetType().Name,
                                        e),
                                    TraceEventType.Error));
                        }
                    }
                }
            }
            else
            {
                // A null callback is the only case in this method that reaches the caller as an
                // exception.
                throw new ArgumentNullException("responseCallback");
            }

            return actionResponse;
        }

        /// <summary>
        /// The creates an action response object.
        /// </summary>
        /// <param name="actionSpecifier">
        /// The uid request specifier.
        /// </param>
        /// <returns>
        /// The <see cref="IActionResponseObject"/>.
        /// </returns>
        public IActionResponseObject CreateActionResponseObject(BaseActionSpecifier actionSpecifier)
        {
            // Remains null for specifiers other than selection, uid and input-local requests,
            // since the inner factory returns null for those without throwing.
            IActionResponseObject actionResponseObject = null;

            if (actionSpecifier != null)
            {
                if (this._actionResponseObjectFactory != null)
                {
                    try
                    {
                        // A selection request and a uid request both produce a selection item view
                        // model, built from the selections and from the buttons respectively.
                        actionResponseObject = this._actionResponseObjectFactory.CreateActionResponseObject(actionSpecifier);
                    }
                    catch (Exception e)
                    {
                        if (this._logger != null)
                        {
                            this._logger.Log(
                                new LogEntry(
                                    string.Format(
                                        "[{0}] An exception occurred while creating Action response object. \nException: {1}.",
                                        this.GetType().Name,
                                        e),
                                    TraceEventType.Error));
                        }
                    }
                }
            }
            else
            {
                throw new ArgumentNullException("actionSpecifier");
            }
            return actionResponseObject;
        }

        /// <summary>
        /// The create action response object.
        /// </summary>
        /// <param name="actionSpecifier">
        /// The action specifier.
        /// </param>
        /// <param name="actionResponseObjectCallBack">
        /// The action Response Object Call Back.
        /// </param>
        /// <returns>
        /// The <see cref="IActionResponseObject"/>.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// </exception>
        public IActionResponseObject CreateActionResponseObject(
            BaseActionSpecifier actionSpecifier,
            IActionResponseObjectCallBack actionResponseObjectCallBack)
        {
            // Only a delay request specifier produces an object in this overload; every other
            // specifier type leaves this null.
            IActionResponseObject actionResponseObject = null;

            if (actionSpecifier != null)
            {
                // The callback is checked before the specifier type is known, so a null callback
                // throws even for specifiers that would have produced null anyway.
                if (actionResponseObjectCallBack != null)
                {
                    if (this._actionResponseObjectFactory != null)
                    {
                        try
                        {
                            // For a delay request, the callback and the specifier's time are
                            // passed into the delay view model.
                            actionResponseObject = this._actionResponseObjectFactory.CreateActionResponseObject(
                                actionSpecifier,
                                actionResponseObjectCallBack);
                        }
                        catch (Exception e)
                        {
                            if (this._logger != null)
                            {
                                this._logger.Log(
                                    new LogEntry(
                                        string.Format(
                                            "[{0}] An exception occurred while creating Action response object. \nException: {1}.",
                                            this.GetType().Name,
                                            e),
                                        TraceEventType.Error));
                            }
                        }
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

            return actionResponseObject;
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
        public IActionResponseObject CreateActionResponseObject(
            BaseActionSpecifier actionSpecifier,
            System.Windows.Input.ICommand sendCommand,
            IActionItemFactory actionItemFactory)
        {
            // Arguments are checked in the order specifier, command, factory; with several nulls,
            // the exception names the first one.
            IActionResponseObject actionResponseObject = null;

            if (actionSpecifier != null)
            {
                if (sendCommand != null)
                {
                    if (actionItemFactory != null)
                    {
                        if (this._actionResponseObjectFactory != null)
                        {
                            try
                            {
                                // Only a uid request specifier yields a uid request view model
                                // here; the command and the factory passed in are handed to it.
                                actionResponseObject = this._actionResponseObjectFactory.CreateActionResponseObject(
                                    actionSpecifier,
                                    sendCommand,
                                    actionItemFactory);
                            }
                            catch (Exception e)
                            {
                                if (this._logger != null)
                                {
                                    this._logger.Log(
                                        new LogEntry(
                                            string.Format(
                                                "[{0}] An exception occurred while creating Action response object. \nException: {1}.",
                                                this.GetType().Name,
                                                e),
                                            TraceEventType.Error));
                                }
                            }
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

            return actionResponseObject;
        }

        /// <summary>
        /// The create parameter view model.
        /// </summary>
        /// <param name="uid">
        /// The uid.
        /// </param>
        /// <returns>
        /// An instance of <see cref="IParameterViewModel"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        public IParameterViewModel CreateParameterViewModel(IParameterBase uid)
        {
            // Returned as null when the inner factory has been cleared or any step inside the try
            // fails.
            IParameterViewModel parameterViewModel = null;

            if (uid != null)
            {
                if (this._parameterViewModelFactory != null)
                {
                    try
                    {
                        // If the factory returns null, the property assignment on the next line
                        // throws NullReferenceException; the catch below logs it and the method
                        // returns null.
                        parameterViewModel = this._parameterViewModelFactory.CreateParameterViewModel(uid);
                        // The host services object receives sub-window launch notifications from
                        // the new view model.
                        parameterViewModel.SubWindowLaunchNotificationCallback = this._hostServices;
                        // The write-as-one popup is turned off for every parameter view model
                        // created through this factory, whatever the factory set.
                        parameterViewModel.IsWriteAsOnePopupAllowed = false;
                    }
                    catch (Exception e)
                    {
                        if (this._logger != null)
                        {
                            this._logger.Log(
                                new LogEntry(
                                    string.Format(
                                        "[{0}] An exception occurred while creating Action uid parameter item. \nException: {1}.",
                                        this.GetType().Name,
                                        e),
                                    TraceEventType.Error));
                        }
                    }
                }
            }
            else
            {
                throw new ArgumentNullException("uid");
            }

            return parameterViewModel;
        }

        /// <summary>
        /// The create uid view model.
        /// </summary>
        /// <param name="uid">
        /// The uid.
        /// </param>
        /// <returns>
        /// An instance of <see cref="IUidRenderer"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        public IUidRenderer CreateUidViewModel(IUid uid)
        {
            // Returned as null when the bootstrapper has been cleared or bootstrapping or
            // initialization throws.
            IUidRenderer uidRenderer = null;

            if (uid != null)
            {
                if (this._rendererBootstrapper != null)
                {
                    try
                    {
                        // Every uid is rendered with the default layout and shares this factory's
                        // logger, host services and renderer behaviour.
                        uidRenderer = this._rendererBootstrapper.Bootstrap(
                            uid,
                            LayoutFormat.Default,
                            this._logger,
                            this._hostServices,
                            this._rendererBehavior);
                        // The return value of InitializeAsync is discarded, so only exceptions
                        // raised during the call itself reach the catch below, and the renderer
                        // can be returned before its initialization finishes.
                        uidRenderer.InitializeAsync();
                    }
                    catch (Exception e)
                    {
                        if (this._logger != null)
                        {
                            this._logger.Log(
                                new LogEntry(
                                    string.Format(
                                        "[{0}] An exception occurred while creating Action uid item. \nException: {1}.",
                                        this.GetType().Name,
                                        e),
                                    TraceEventType.Error));
                        }
                    }
                }
            }
            else
            {
                throw new ArgumentNullException("uid");
            }
            // A caller must expect null here even for a non-null uid, because bootstrapping
            // failures are logged rather than rethrown.
            return uidRenderer;
        }

        /// <summary>
        /// With disposing false nothing happens; the readonly renderer behaviour is kept in either
        /// case.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Once these are null, each create method still validates its arguments but skips
                // its null-guarded inner call and returns null, and later failures are no longer
                // logged.
                this._logger = null;
                this._actionResponseFactory = null;
                this._actionResponseObjectFactory = null;
                this._rendererBootstrapper = null;
                this._parameterViewModelFactory = null;
                this._hostServices = null;
            }
        }
    }
}
