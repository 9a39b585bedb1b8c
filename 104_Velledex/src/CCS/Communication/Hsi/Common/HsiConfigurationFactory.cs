/*
 * Keeps HSI configuration objects in a dictionary keyed by each instance specifier's HsiSid,
 * creating an HsiConfigurationImpl on add and returning or removing it later by the same key.
 * Every access to the dictionary is made while holding one lock object.
 */
#region Using Directives
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using hsi = Velledex.CCS.Communication.Hsi.Interfaces;
using hsig = Velledex.CCS.HsiServices.Interfaces;
#endregion

namespace Velledex.CCS.Communication.Hsi.Common
{
    public class HsiConfigurationFactory : hsi.IHsiConfigurationFactory
    {
        #region Private Fields
        /// <summary>
        /// Static, so every factory instance serializes on the same lock even though each has its
        /// own dictionary.
        /// </summary>
        private static readonly object _configurationLock;

        /// <summary>
        /// Keyed by HsiSid; holds at most one configuration per key.
        /// </summary>
        private readonly IDictionary<object, hsi.IHsiConfiguration> _configurations;
        #endregion

        #region Static Constructor
        static HsiConfigurationFactory()
        {
            _configurationLock = new object();
        }
        #endregion

        #region Constructor
        public HsiConfigurationFactory()
        {
            _configurations = new Dictionary<object, hsi.IHsiConfiguration>();
        }
        #endregion


        #region Methods
        public hsi.IHsiConfiguration AddConfig(hsig.HsiInstanceSpecifier hsiInstanceSpec, hsi.HsiConfigurationData hsiConfigurationData)
        {
            if (hsiInstanceSpec == null)
            {
                throw new ArgumentNullException("hsiInstanceSpec");
            }

            if (hsiConfigurationData == null)
            {
                throw new ArgumentNullException("hsiConfigurationData");
            }

            hsi.IHsiConfiguration loc_retConfig;
            try
            {
                System.Threading.Monitor.Enter(_configurationLock);
                // The configuration object is built inside the lock before the key is inserted.
                loc_retConfig = new HsiConfigurationImpl(hsiInstanceSpec, hsiConfigurationData);
                // Dictionary.Add throws ArgumentException when HsiSid is already present, so a
                // second AddConfig for the same instance fails and the new object is not returned;
                // a null HsiSid throws ArgumentNullException.
                _configurations.Add(hsiInstanceSpec.HsiSid, loc_retConfig);
            }
            finally
            {
                System.Threading.Monitor.Exit(_configurationLock);
            }
            return loc_retConfig;
        }

        public hsi.IHsiConfiguration GetConfig(hsig.HsiInstanceSpecifier hsiInstanceSpec)
        {
            if (hsiInstanceSpec == null)
            {
                throw new ArgumentNullException("hsiInstanceSpec");
            }

            hsi.IHsiConfiguration loc_retConfig;
            try
            {
                System.Threading.Monitor.Enter(_configurationLock);
                // TryGetValue leaves loc_retConfig null when the key is absent, so an unknown
                // instance yields null rather than an exception.
                _configurations.TryGetValue(hsiInstanceSpec.HsiSid, out loc_retConfig);
            }
            finally
            {
                System.Threading.Monitor.Exit(_configurationLock);
            }
            return loc_retConfig;
        }

        public bool RemoveConfig(hsig.HsiInstanceSpecifier hsiInstanceSpec)
        {
            if (hsiInstanceSpec == null)
            {
                throw new ArgumentNullException("hsiInstanceSpec");
            }

            bool loc_ret;
            try
            {
                System.Threading.Monitor.Enter(_configurationLock);
                // Returns false when no configuration was stored for this HsiSid, true when one
                // was removed.
                loc_ret = _configurations.Remove(hsiInstanceSpec.HsiSid);
            }
            finally
            {
                System.Threading.Monitor.Exit(_configurationLock);
            }
            return loc_ret;
        }
        #endregion
    }
}
