/*
 * Wraps an inner device access service so that read and write permission checks do not pass its
 * exceptions on to the caller. Instead, a failure becomes a no-permission result with reason
 * FailedToGetPermission, and it is reported to the screen error handler as a blocking error-bar
 * message. The message text comes from GetPermissionString, which maps each permission reason to a
 * localized resource string held in a dictionary that the constructor fills. CanReadFromDevices
 * runs the single-node read check on each node in turn. Dispose empties that dictionary, and after
 * that every reason lookup fails and rethrows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Velledex.CCS.Common.Data;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Interfaces;
using Velledex.Utilities.Common;

using IDeviceAccessServices=Velledex.DeviceScreens.Interfaces.IDeviceAccessServices;

namespace Velledex.DeviceScreens.Common
{
    /// <summary>
    ///     DeviceScreenAccessServices will has method to check CanReadFromDevice and CanWriteOnDevice
    /// </summary>
    public class DeviceScreenAccessServices : IDeviceScreenAccessServices, IDeviceAccessServices, IDisposable
    {
        private readonly IDeviceAccessServices _deviceAccessServices;
        private readonly IDeviceScreenErrorHandler _errorHandler;
        /// <summary>
        /// The constructor fills this once with one entry for each of the five reasons it lists.
        /// Any reason not added here makes GetPermissionString throw.
        /// </summary>
        private readonly Dictionary<DevicePermissionReason, String> _permissionReasonCache = new Dictionary<DevicePermissionReason, string>();

        /// <summary>
        ///     Default Constructor
        /// </summary>
        /// <param name="deviceAccessServices">deviceAccessServices</param>
        /// <param name="errorHandler">errorHandler</param>
        public DeviceScreenAccessServices(IDeviceAccessServices deviceAccessServices, IDeviceScreenErrorHandler errorHandler)
        {
            if (deviceAccessServices == null)
            {
                throw new ArgumentNullException("deviceAccessServices");
            }

            if (errorHandler == null)
            {
                throw new ArgumentNullException("errorHandler");
            }

            _errorHandler = errorHandler;
            _deviceAccessServices = deviceAccessServices;

            // Dictionary.Add throws on a duplicate key, so each reason can be registered only
            // once.
            _permissionReasonCache.Add(DevicePermissionReason.FailedToGetPermission, DeviceScreenResource.FailedToGetPermission);
            _permissionReasonCache.Add(DevicePermissionReason.UserHasNoWritePermission, DeviceScreenResource.UserHasNoWritePermission);
            _permissionReasonCache.Add(DevicePermissionReason.UserHasNoReadPermission, DeviceScreenResource.UserHasNoReadPermission);
            _permissionReasonCache.Add(DevicePermissionReason.SisDeviceLock, DeviceScreenResource.SisDeviceLock);
            _permissionReasonCache.Add(DevicePermissionReason.UserHasPermission, DeviceScreenResource.UserHasPermission);
        }

        #region IDeviceAccessServices Members

        /// <summary>
        ///     Public Method to check whether application has Permission to Read from the Device
        /// </summary>
        /// <param name="nodeSpecifier">The device GUID</param>
        /// <returns>Can have permission to read from the Device or not</returns>
        public IDevicePermissionResult CanReadFromDevice(INodeSpecifier nodeSpecifier)
        {
            IDevicePermissionResult result;
            
            if (nodeSpecifier == null)
            {
                // This is raised before the try block, so a null node reaches the caller as
                // InvalidDataException without going through the error handler.
                throw new InvalidDataException("nodeSpecifier cannot be null or empty!");
            }

            try
            {
                result = _deviceAccessServices.CanReadFromDevice(nodeSpecifier);
            }
            catch (Exception e)
            {
                // Any exception from the inner service becomes a denial. The caller gets a result
                // rather than an exception and can tell it from a real denial only by its Reason.
                result = new DevicePermissionResult
                             {
                                 Permission = DevicePermission.HasNoPermission,
                                 Reason = DevicePermissionReason.FailedToGetPermission
                             };
                var message = GetPermissionString(result.Reason);
                // The text joins the resource string and the exception message, so a resource "R"
                // and an exception message "timeout" give "R due to timeout".
                _errorHandler.HandleError(GetType().Name, "CanReadFromDevice", string.Format("{0} due to {1}", message, e.Message),
                                          ErrorDisposition.Block, null, ErrorDisplayType.ErrorBar);
            }

            return result;
        }

        /// <summary>
        ///     Public Method to check whether application has Permission to Write to the Device
        /// </summary>
        /// <param name="systemId">The device GUID</param>
        /// <param name="nodeViewDataSource">nodeViewDataSource</param>
        /// <returns>Permission to write on the Device or not</returns>
        public IDevicePermissionResult CanWriteOnDevice(SystemId systemId, ViewDataSource nodeViewDataSource)
        {
            IDevicePermissionResult result;
            
            if (systemId == null)
            {
                // As with the read check, a null systemId is thrown straight to the caller.
                // nodeViewDataSource is not checked and is passed on as it is.
                throw new InvalidDataException("systemId cannot be null or empty!");
            }

            try
            {
                result = _deviceAccessServices.CanWriteOnDevice(systemId, nodeViewDataSource);
            }
            catch (Exception e)
            {
                // Same conversion as the read check: an inner-service failure is returned as a
                // FailedToGetPermission denial.
                result = new DevicePermissionResult
                             {
                                 Permission = DevicePermission.HasNoPermission,
                                 Reason = DevicePermissionReason.FailedToGetPermission
                             };
                var message = GetPermissionString(result.Reason);
                _errorHandler.HandleError(GetType().Name, "CanWriteOnDevice", string.Format("{0} due to {1}", message, e.Message),
                                          ErrorDisposition.Block, null, ErrorDisplayType.ErrorBar);
            }

            return result;
        }

        public string GetPermissionString(DevicePermissionReason permissionReason)
        {
            try
            {
                // The explicit check makes an unknown reason throw InvalidDataException rather
                // than KeyNotFoundException. In either case the catch below reports it.
                if (!_permissionReasonCache.ContainsKey(permissionReason))
                {
                    throw new InvalidDataException("invalid permission reason");
                }

                return _permissionReasonCache[permissionReason];
            }
            catch (Exception e)
            {
                _errorHandler.HandleError(GetType().Name, "GetPermissionString", "Failed to convert reason enum to resource string", e,
                                          ErrorDisposition.Block, null, ErrorDisplayType.ErrorBar);
                // The exception is rethrown after being reported, so the caller still has to
                // handle it even though the error bar has already shown it.
                throw;
            }
        }

        public List<IDevicePermissionResult> CanReadFromDevices(List<INodeSpecifier> nodes)
        {
            List<IDevicePermissionResult> result;
            
            if (nodes == null)
            {
                throw new ArgumentNullException("nodes");
            }

            // An empty list falls to the else branch and gets the same ArgumentNullException as a
            // null list, so this method never returns an empty list.
            if (nodes.Count > 0)
            {
                result = new List<IDevicePermissionResult>();

                foreach (INodeSpecifier node in nodes)
                {
                    try
                    {
                        // CanReadFromDevice already absorbs failures of the inner service, so what
                        // reaches this catch is, for example, the InvalidDataException for a null
                        // entry.
                        var permission = CanReadFromDevice(node);
                        result.Add(permission);
                    }
                    catch
                    {
                        // The loop stops at the first exception and the results gathered so far
                        // are returned. For nodes [A, null, B], the result holds only A's
                        // permission and B is never checked.
                        break;
                    }
                }
            }
            else
            {
                throw new ArgumentNullException("nodes");
            }

            return result;
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // After this call GetPermissionString throws for every reason, so the failure paths of
            // CanReadFromDevice and CanWriteOnDevice throw instead of returning a denial.
            _permissionReasonCache.Clear();
        }

        #endregion
    }
}
