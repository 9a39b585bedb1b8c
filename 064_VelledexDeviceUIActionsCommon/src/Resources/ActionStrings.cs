using System;
using System.Globalization;
using System.Reflection;
using System.Resources;

using Velledex.DeviceUI.Actions.Interfaces;

namespace Velledex.DeviceUI.Actions.Common.Resources
{
    /// <summary>
    /// This class provides access to resource provider APIs
    /// </summary>
    public class ActionStrings : IResources, IDisposable
    {
        #region Construction

        /// <summary>
        /// Constructs an instance of ActionStrings.
        /// </summary>
        /// <remarks>
        /// The resource files are loaded using the initial thread locale preference
        /// where available
        /// </remarks>
        public ActionStrings()
        {
            // This is the assembly of the runtime type, so a subclass declared in another assembly
            // looks there for the resources.
            Assembly assembly = this.GetType().Assembly;

            // ReSharper disable once ObjectCreationAsStatement
            new CultureInfo("en-US");

            // The base name matches the one in ActionResourceStrings, so both read the same
            // embedded resources.
            this.resourceProvider =
                new ResourceManager("Velledex.DeviceUI.Actions.Common.Resources.ActionResourceStrings", assembly);
        }

        #endregion

        #region API

        /// <summary>
        /// Returns a string for a specific identifier
        /// </summary>
        /// <param name="key">Used to identify the resource requested</param>
        /// <returns>A string upon success, otherwise null</returns>
        public string GetString(string key)
        {
            // Uses the current thread's UI culture at call time, not any culture set on
            // ActionResourceStrings.Culture. Returns null for an unknown key, and fails once
            // Dispose has cleared the provider.
            return resourceProvider.GetString(key);
        }
        /// <summary>
        /// Only drops the reference, so repeated calls do nothing further.
        /// </summary>
        public void Dispose()
        {
            try
            {
                resourceProvider = null;
            }
            catch (Exception){}
        }
        #endregion

        #region Private Data

        /// <summary>
        /// The locale-specific provider that supplies the resources 
        /// </summary>
        private ResourceManager resourceProvider = null;

        #endregion
    }
}
