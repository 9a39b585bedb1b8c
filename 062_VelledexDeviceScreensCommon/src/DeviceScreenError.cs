using System;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Common
{
    /// <summary>
    /// Holds the details of one device screen error for display; every value is stored exactly as
    /// given, with no null checks, and only Disposition can change after construction.
    /// </summary>
    public class DeviceScreenError : IDeviceScreenError
    {
        private readonly string _deviceTag;
        private readonly string _className;
        private readonly string _methodName;
        private readonly string _errorDescription;
        private readonly string _errorDetails;
        private readonly Exception _exception;
        private readonly IContent _parentViewModel;
        private readonly ErrorDisplayType _errorDisplayType;
        /// <summary>
        /// Not readonly, because Disposition has a public setter, so a handler can change the
        /// severity after the error has been created.
        /// </summary>
        private ErrorDisposition _errorDisposition;

        public DeviceScreenError(string deviceTag, string className, string methodName, string errorDescription, string errorDetails,
                                 Exception exception, ErrorDisposition disposition, IContent parentViewModel, ErrorDisplayType errorDisplayType)
        {
            _deviceTag = deviceTag;
            _className = className;
            _methodName = methodName;
            _errorDescription = errorDescription;
            _errorDetails = errorDetails;
            // May be null, for example when the caller passes only a message string, as the
            // access-services wrappers do.
            _exception = exception;
            _errorDisposition = disposition;
            // May be null; the access-services wrappers pass null here, so readers must not assume
            // there is a parent view model.
            _parentViewModel = parentViewModel;
            _errorDisplayType = errorDisplayType;
        }

        #region IDeviceScreenError Members

        /// <summary>
        ///     Gets device information - Name and tag
        /// </summary>
        public string DeviceTag
        {
            get { return _deviceTag; }
        }

        /// <summary>
        ///     Gets the name of the class that raised the error.
        /// </summary>
        public string ClassName
        {
            get { return _className; }
        }

        /// <summary>
        ///     Gets the name of the method that raised the error.
        /// </summary>
        public string MethodName
        {
            get { return _methodName; }
        }

        /// <summary>
        ///     Gets the description of the error.
        /// </summary>
        public string ErrorDescription
        {
            get { return _errorDescription; }
        }

        /// <summary>
        ///     Gets the details of the error.
        /// </summary>
        public string ErrorDetails
        {
            get { return _errorDetails; }
        }

        /// <summary>
        ///     Exception associated with this error.
        /// </summary>
        public Exception Exception
        {
            get { return _exception; }
        }

        /// <summary>
        ///     Error Disposition - Could be Warning, Blocking or Information
        /// </summary>
        public ErrorDisposition Disposition
        {
            get { return _errorDisposition; }
            // The only mutable property, so a shared error instance may show a different
            // disposition than the one it was created with.
            set { _errorDisposition = value; }
        }

        /// <summary>
        ///     Represents the ViewModel instance of the caller that triggered the device screen error
        /// </summary>
        public IContent ParentViewModel
        {
            get { return _parentViewModel; }
        }

        /// <summary>
        ///     Determines where is the error to be displayed
        ///     Popup am modeless box or ErrorBar
        /// </summary>
        public ErrorDisplayType ErrorBarDisplayType
        {
            // Returns the value given as errorDisplayType in the constructor, even though the
            // property name differs from the parameter name.
            get { return _errorDisplayType; }
        }

       
        #endregion
    }
}
