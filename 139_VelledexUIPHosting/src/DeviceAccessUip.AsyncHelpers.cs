using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Fdi;
using Fdi.DataTypes;
using Fdi.DeviceAccess;
using Fdi.Frame;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using CcsReadResult = Velledex.CCS.InformationModel.Interfaces.Results.ReadResult;
using CcsReadSpecifier = Velledex.CCS.InformationModel.Interfaces.Specifiers.ReadSpecifier;
using ReadResult = Fdi.DeviceAccess.ReadResult;
using ReadSpecifier = Fdi.DeviceAccess.ReadSpecifier;
using WriteResult = Fdi.DeviceAccess.WriteResult;
using WriteSpecifier = Fdi.DeviceAccess.WriteSpecifier;

namespace Velledex.UIPHosting
{
    /// <summary>
    /// The reads, writes and browses the UIP's Begin/End calls run: each goes to the information model through the
    /// activity manager, addressed under the connected device's online or offline copy.
    /// </summary>
    public partial class DeviceAccessUip
    {
        /// <summary>Set while the device is in the direct access entered through this device access.</summary>
        private bool _directAccessEntered;

        /// <summary>
        /// Ends the UIP's use of the device when its window closes: leaves direct access if the UIP entered it and marks
        /// this device access disposed. True when this call disposed it; a second call does nothing and gives false.
        /// </summary>
        public async Task<bool> DisposeAsync()
        {
            lock (_disposedLock)
            {
                if (_disposed)
                {
                    return false;
                }

                _disposed = true;
            }

            if (_directAccessEntered)
            {
                await Task.Factory.FromAsync(BeginExitDirectAccess, EndExitDirectAccess, false, null).ConfigureAwait(false);
            }

            return true;
        }

        /// <summary>
        /// Reads each requested attribute of a node from the device's non-edit workspace, one result per request in
        /// order: the converted value with Good, or a null value with the status the model gave. An attribute the
        /// host cannot map is BadAttributeIdInvalid.
        /// </summary>
        private Task<FdiList<ReadResult>> InternalReadUipAsync(FdiList<ReadSpecifier> attributesToRead, bool returnInnerErrorInfo, uint maxAge, CancellationToken cancellationToken)
        {
            var results = new FdiList<ReadResult>();
            foreach (ReadSpecifier readSpecifier in attributesToRead)
            {
                cancellationToken.ThrowIfCancellationRequested();
                string attributeName;
                try
                {
                    attributeName = AttributeMapping.GetAttribute(readSpecifier.Attribute);
                }
                catch (KeyNotFoundException)
                {
                    trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting - Read", "No attribute for " + readSpecifier.Attribute);
                    results.Add(new ReadResult(StatusCode.BadAttributeIdInvalid, new NullValue()));
                    continue;
                }

                string path = DevicePath(readSpecifier.Node);
                if (readSpecifier.Attribute == AttributeType.TEXT && ConvertReadResultToBool(path, callContext, activityManager, VariableTypeEnum.Enumerated))
                {
                    // the text of an enumerated value is its label: the variable's current item
                    attributeName = "EnumeratedItemValue";
                }

                var ccsSpecifier = new CcsReadSpecifier(activityManager.RootNodeId, path, new[] { attributeName }, callContext, ConnectedDeviceSystemId);
                CcsReadResult ccsReadResult = activityManager.EndRead(activityManager.BeginRead(ccsSpecifier, _ => { }, null));
                results.Add(ConvertCCSReadResultToFDI(ccsReadResult, path, callContext, activityManager));
            }

            return Task.FromResult(results);
        }

        /// <summary>
        /// Writes each value to the device through the information model, one result per request in order, and
        /// reports each write that succeeded to the command observer.
        /// </summary>
        private Task<FdiList<WriteResult>> InternalUipWriteListAsync(FdiList<WriteSpecifier> variablesToWrite, bool returnInnerErrorInfo, CancellationToken cancellationToken)
        {
            var results = new FdiList<WriteResult>();
            foreach (WriteSpecifier writeSpecifier in variablesToWrite)
            {
                cancellationToken.ThrowIfCancellationRequested();
                var ccsSpecifier = CaToEs(writeSpecifier);
                var ccsWriteResult = activityManager.EndWrite(activityManager.BeginWrite(ccsSpecifier, _ => { }, null));
                StatusCode statusCode = ccsWriteResult == null ? StatusCode.Bad : ConvertIResultToFDIStatusCode(ccsWriteResult);
                if (statusCode == StatusCode.Good)
                {
                    commandObserver?.NotifyWriteCommand(new WriteData(writeSpecifier.Node.NodePath, ccsSpecifier.AttributeName,
                        Convert.ToString(writeSpecifier.Value?.Value, CultureInfo.InvariantCulture)));
                }

                results.Add(new WriteResult(statusCode));
            }

            return Task.FromResult(results);
        }

        /// <summary>Starts the information model's browse of the node; OnBrowseCompleted completes the UIP's result.</summary>
        private void DoBrowseAsync(NodeSpecifier nodeToBrowse, AsyncResult<FdiList<BrowseResult>> asyncResult)
        {
            try
            {
                var browseSpecifier = new BrowseSpecifier(activityManager.RootNodeId, nodeToBrowse.NodePath, callContext, ConnectedDeviceSystemId);
                activityManager.BeginBrowse(browseSpecifier, OnBrowseCompleted, asyncResult);
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting - DoBrowse", "Issue in Do Browse operation: " + ex.Message);
                asyncResult.SetAsCompleted(null, new FdiUnexpectedErrorException(ex.Message, ex), false);
            }
        }

        /// <summary>
        /// The FDI read result of an information model read of one attribute: its value converted with Good, or a
        /// null value with the FDI status of the failed read or attribute. A value with a quality is converted by its data.
        /// </summary>
        private ReadResult ConvertCCSReadResultToFDI(CcsReadResult ccsReadResult, string browseName, CallContext context, IActivityManager activityManager)
        {
            if (ccsReadResult == null)
            {
                return null;
            }

            if (!ccsReadResult.Status.IsSuccessful || ccsReadResult.AttributeReadResults == null || !ccsReadResult.AttributeReadResults.Any())
            {
                StatusCode failed = ConvertIResultToFDIStatusCode(ccsReadResult);
                return new ReadResult(failed == StatusCode.Good ? StatusCode.Bad : failed, new NullValue());
            }

            var attributeReadResult = ccsReadResult.AttributeReadResults.First();
            if (!attributeReadResult.Status.IsSuccessful)
            {
                StatusCode failed = Status(attributeReadResult.Status.StatusData);
                return new ReadResult(failed == StatusCode.Good ? StatusCode.Bad : failed, new NullValue());
            }

            object value = attributeReadResult.AttributeValue;
            if (value is Velledex.CCS.Common.Data.ValueData.Value valueData)
            {
                value = valueData.Data;
            }

            return new ReadResult(StatusCode.Good, ConvertValue(value, browseName, context, activityManager));
        }

        /// <summary>A byte of a byte string as two hex digits.</summary>
        private static string FormatByte(byte value)
        {
            return value.ToString("X2", CultureInfo.InvariantCulture);
        }

        /// <summary>The path of a UIP node in the connected device's online or offline non-edit workspace.</summary>
        private string DevicePath(NodeSpecifier node)
        {
            return _DeviceSetObjectsPath + ConnectedDeviceSystemId + "/" + (node.UseOnline ? _Online : _Offline) + _NonEditPath + node.NodePath;
        }
    }
}
