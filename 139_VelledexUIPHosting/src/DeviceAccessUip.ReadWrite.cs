using Fdi;
using Fdi.DeviceAccess;
using Fdi.Frame;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EmrSpecWrite = Velledex.CCS.InformationModel.Interfaces.Specifiers.WriteSpecifier;

namespace Velledex.UIPHosting
{
    /// <summary>
    ///     Used to generate browse and access a FDI device's attributes through interface
    ///     methods.
    /// </summary>
    public partial class DeviceAccessUip : IDeviceAccess, IDeviceModel, IDirectAccess, IAccessControl
    {
        /// <summary>
        ///     Begins the read.
        /// </summary>
        /// <param name="attributesToRead">The attributes to read.</param>
        /// <param name="returnInnerErrorInfo">if set to <c>true</c> [return inner error information].</param>
        /// <param name="maxAge">The maximum age.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="asyncState">State of the asynchronous.</param>
        /// <returns>The async result.</returns>
        /// <acronym name="UIP" description="User Interface Plugin" />
        /// <acronym name="VAR" description="Variable" />
        /// <acronym name="REC" description="Record" />
        /// <acronym name="OUTMAX" description="Output maximum" />
        /// <acronym name="OUTMIN" description="Output minimum" />
        /// <acronym name="VIEWMAX" description="Output displayed maximum" />
        /// <acronym name="VIEWMIN" description="Output displayed minimum" />
        /// <acronym name="IsWithinFdiCollcetion" description="find the whether VAR is child of variable collection or not" />
        public IAsyncResult BeginRead(FdiList<ReadSpecifier> attributesToRead, bool returnInnerErrorInfo, uint maxAge, AsyncCallback callback, object asyncState)
        {
            // The wrapper travels as the result's async state, so CancelRead casts AsyncState back
            // to CancelTokenSource; the caller's own asyncState is kept inside the wrapper.
            var cancelTokenSource = new CancelTokenSource(new CancellationTokenSource(), asyncState);

            var asyncResultRead = new AsyncResult<FdiList<ReadResult>>(callback, cancelTokenSource);
            try
            {
                // This catch only sees exceptions thrown while the task is being started; failures
                // inside the lambda do not reach it.
                Task.Run(
                    async () =>
                        {
                            FdiList<ReadResult> readResults;
                            try
                            {
                                // Execute the tasks to read attribute
                                readResults =
                                    await this.InternalReadUipAsync(
                                        attributesToRead,
                                        returnInnerErrorInfo,
                                        maxAge,
                                        cancelTokenSource.CancellationTokenSource.Token).ConfigureAwait(false);
                            }
                            catch (Exception taskEx)
                            {
                                this.trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting - BeginRead", "Issue in Begin Read" + taskEx.Message);
                                asyncResultRead.SetAsCompleted(null, new FdiServiceResultException("operation failed", null, SpecificStatusCodes.OperationFailed), false);
                                return;
                            }

                            // Completion comes from a worker thread, so it is flagged as not
                            // synchronous.
                            asyncResultRead.SetAsCompleted(readResults, null, false);
                        },
                    cancelTokenSource.CancellationTokenSource.Token);
            }
            catch (Exception ex)
            {
                this.trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting - BeginRead", "Issue in Begin Read" + ex.Message);

                // A start failure completes the result at once and marks it synchronous; the
                // caller gets the OperationFailed exception when it ends the read.
                asyncResultRead.SetAsCompleted(null, new FdiServiceResultException("operation failed",null,SpecificStatusCodes.OperationFailed), true);
            }
            
            return asyncResultRead;
        }

        /// <summary>
        ///     Cancels the asynchronous read.
        /// </summary>
        /// <param name="asyncResult">The async result.</param>
        public void CancelRead(IAsyncResult asyncResult)
        {
            this.trace.TraceEvent(TraceEventTypes.Method, "UIP Hosting -  DoCancelRead", "Initiating CancelRead operation.");

            // Only results made by BeginRead are accepted; any other IAsyncResult is traced and
            // rejected with an exception.
            if (asyncResult is AsyncResult<FdiList<ReadResult>> asyncResp)
            {
                var cancelTokenSource = (CancelTokenSource)asyncResp.AsyncState;

                // Cancelling is skipped once the read has finished or a cancel was already
                // requested, so repeated calls are harmless.
                if (!asyncResp.IsCompleted && !cancelTokenSource.CancellationTokenSource.IsCancellationRequested)
                {
                    var cancelToken = cancelTokenSource.CancellationTokenSource.Token;

                    if (cancelToken.CanBeCanceled)
                    {
                        cancelTokenSource.CancellationTokenSource.Cancel();
                    }
                }
            }
            else
            {
                this.trace.TraceEvent(TraceEventTypes.Method, "UIP Hosting -  DoCancelRead", "Error: AsyncResult is unknown");
                throw new Fdi.FdiUnexpectedErrorException("asyncresult is unknown");
            }
        }

        /// <summary>
        ///     Ends the asynchronous read.
        /// </summary>
        /// <param name="asyncResult">The asynchronous result.</param>
        /// <returns>The fdi list read result.</returns>
        public FdiList<ReadResult> EndRead(IAsyncResult asyncResult)
        {
           
            // The cast fails for any result not created by BeginRead.
            return ((AsyncResult<FdiList<ReadResult>>)asyncResult).EndInvoke();
        }

        /// <summary>
        ///     Begins the write.
        /// </summary>
        /// <param name="variablesToWrite">The variables to write.</param>
        /// <param name="returnInnerErrorInfo">The flag for getting inner error information.</param>
        /// <param name="callback">The call back.</param>
        /// <param name="asyncState">State of the asynchronous.</param>
        /// <returns>The async result.</returns>
        public IAsyncResult BeginWrite(FdiList<WriteSpecifier> variablesToWrite, bool returnInnerErrorInfo, AsyncCallback callback, object asyncState)
        {
            var cancelTokenSource = new CancelTokenSource(new CancellationTokenSource(), asyncState);

            var asyncResultWrite = new AsyncResult<FdiList<WriteResult>>(callback, cancelTokenSource);

            try
            {
                Task.Run(
                async () =>
                {
                    // The same token that guards the task start is passed to the write, so one
                    // cancel covers both.
                    FdiList<WriteResult> fdiServiceResult;
                    try
                    {
                        fdiServiceResult = await this.InternalUipWriteListAsync(variablesToWrite, returnInnerErrorInfo, cancelTokenSource.CancellationTokenSource.Token).ConfigureAwait(false);
                    }
                    catch (Exception taskEx)
                    {
                        this.trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting - BeginWrite", "Issue in Begin Write" + taskEx.Message);
                        asyncResultWrite.SetAsCompleted(null, new FdiServiceResultException("operation failed", null, SpecificStatusCodes.OperationFailed), false);
                        return;
                    }

                    asyncResultWrite.SetAsCompleted(fdiServiceResult, null, false);
                }, cancelTokenSource.CancellationTokenSource.Token);

            }
            catch (Exception ex)
            {
                this.trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting - BeginWrite", "Issue in Begin Write" + ex.Message);

                // The failure path matches BeginRead: completed synchronously with
                // OperationFailed.
                asyncResultWrite.SetAsCompleted(null, new FdiServiceResultException("operation failed", null, SpecificStatusCodes.OperationFailed), true);
            }

            return asyncResultWrite;
        }

        /// <summary>
        /// Creates an out of process specifier object and returns the specifier
        /// </summary>
        /// <param name="sourceWriteSpecfier">Fdi Write specifier which needs to be converted</param>
        /// <returns>Returns the OOP write specifier</returns>
        private EmrSpecWrite CaToEs(WriteSpecifier sourceWriteSpecfier)
        {
            // The default attribute is the unscaled value; only paths containing ViewMax or ViewMin pick
            // another attribute.
            string attributeName = "UnscaledValue";
            object attributeValue = sourceWriteSpecfier.Value.Value;
            if (sourceWriteSpecfier.Node.NodePath.Contains(_ViewMax))
            {
                // Values for these paths are sent as single precision, whatever numeric type
                // arrived.
                attributeValue = Convert.ToSingle(attributeValue);
                attributeName = _ViewMax;
            }
            else if (sourceWriteSpecfier.Node.NodePath.Contains(_ViewMin))
            {
                attributeValue = Convert.ToSingle(attributeValue);
                attributeName = _ViewMin;
            }
            else if (attributeValue is bool && sourceWriteSpecfier.Node.NodePath.EndsWith("|Bit"))
            {
                // A boolean aimed at a "|Bit" node is sent as an unsigned 1 or 0, e.g. true
                // becomes 1U.
                attributeValue = Convert.ToBoolean(attributeValue) ? 1U : 0U;
            }

            // With no connected system id the path ends in a bare slash, "/Objects/DeviceSet/".
            string EmrDevicePath = @"/Objects/DeviceSet/" + ConnectedDeviceSystemId?.ToString();

            // The view segment picks the online or offline copy of the node, e.g. id 7 with
            // UseOnline true gives "/Objects/DeviceSet/7/Online", then "/NonEdit", then the node path.
            string opPath =
                EmrDevicePath + "/"
                + (sourceWriteSpecfier.Node.UseOnline ? "Online" : "Offline") + _NonEditPath + sourceWriteSpecfier.Node.NodePath;

            return new EmrSpecWrite(activityManager.RootNodeId, opPath, attributeName, attributeValue, callContext, ConnectedDeviceSystemId);
        }
    }
}
