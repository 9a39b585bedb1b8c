/*
 * Writes a parameter's bulk-transfer mark to its node and handles the outcome, alongside helpers
 * for validity, secondary quality and the decision made before writing. WriteValue holds
 * _mutualExclusive for the whole write and takes _saveSyncObj only around the SetAttribute call.
 * It then either rolls back the status and the mark with a balloon message, or records the value
 * as written. Validity and quality updates share _validityLock, which is separate from the write
 * locks.
 */
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using ValueData = Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.Resources;
using System.Linq;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    public abstract partial class ParameterViewModel
    {
        /// <summary>
        /// Bit tested against the numeric value of Class's ClassEnum by IsValueFrozen.
        /// </summary>
        private const long ValueFrozenFlag = 0x100000000L;

        #region Setting Value

        private void WriteValue()
        {
            lock (_mutualExclusive)
            {
                // Marks the parameter as pending before the write; both failure paths below undo
                // this with RevertState.
                ParameterStatus?.SetState(ParameterStateEnum.NotProcessedSet);

                SingleResult<string> writeResult = null;
                // _saveSyncObj is always taken inside _mutualExclusive here, so any other path holding both must take them
                // in the same order.
                lock (_saveSyncObj)
                {
                    // If the node or the flag is missing, writeResult stays null and the
                    // null-result branch below rolls everything back.
                    if (UidNode != null && IsMarkedForBulkTransfer != null)
                    {
                        // 执行实际的SetAttribute操作
                        bool isMarkedForBulkTransfer = (bool)IsMarkedForBulkTransfer.Data;
                        writeResult = UidNode.SetAttribute(new AttributeValue("IsMarkedForBulkTransfer", isMarkedForBulkTransfer));
                    }
                }

                // A result without a Status is treated like no result: the null-return message is
                // shown, the status is reverted, and the flag is marked invalid and restored to
                // its prior value.
                if (writeResult == null || writeResult.Status == null)
                {
                    // 处理写入结果为空的情况
                    if (PopupBalloonInfoData != null)
                    {
                        PopupBalloonInfoData.BalloonMessage = $"{ErrorMessages.ParameterErrorWriting}\n {ErrorMessages.ParameterErrorWritingNullReturn}";
                    }
                    ParameterStatus?.RevertState();
                    if (IsMarkedForBulkTransfer != null)
                    {
                        IsMarkedForBulkTransfer.SetValidity(false);
                        IsMarkedForBulkTransfer.RevertToPreviousValue();
                    }
                    return;
                }

                if (writeResult.Status.IsSuccessful == false)
                {
                    if (ParameterStatus != null)
                    {
                        if (writeResult.Status.InnerStatuses.Any())
                        {
                            string extraInfo = string.Empty;
                            // Joins inner statuses as "type : data" entries with a newline only
                            // between them, so two statuses give "A : x\nB : y"; the balloon
                            // changes only when this text is non-blank.
                            foreach (Status innerStatus in writeResult.Status.InnerStatuses)
                            {
                                extraInfo += string.Format("{0} : {1}", innerStatus.StatusType, innerStatus.StatusData);
                                if (innerStatus != writeResult.Status.InnerStatuses.Last())
                                {
                                    extraInfo += "\n";
                                }
                            }

                            if (PopupBalloonInfoData != null && !string.IsNullOrWhiteSpace(extraInfo))
                            {
                                PopupBalloonInfoData.BalloonMessage = $"{ErrorMessages.ParameterErrorWriting}\n\n{extraInfo}";
                            }
                        }
                        ParameterStatus.RevertState();
                    }
                    IsMarkedForBulkTransfer.SetValidity(false);
                    IsMarkedForBulkTransfer.RevertToPreviousValue();
                    return;
                }

                // Reached only when the returned status reports success.
                SetValueWritten(true);
            }
        }

        private bool IsValueFrozen()
        {
            // False when Class or its data is null; otherwise the enum is widened to long and
            // masked with ValueFrozenFlag.
            return Class != null && Class.Data != null && ((long)(ClassEnum)Class.Data & ValueFrozenFlag) != 0L;
        }

        /// <summary>
        /// 用于检查失败状态，并确认该失败是否属于预期的失败情况
        /// </summary>
        /// <param name="status">要检查的状态（包括其内部状态）</param>
        /// <param name="expectedStatus">预期的状态码</param>
        /// <returns></returns>
        private bool IsExpectedFault(Status status, CommonStatus expectedStatus)
        {
            if (status == null)
                return false;

            // The as-cast yields null when StatusData is not a CommonStatus, so such nodes never
            // match; the search then goes depth-first through inner statuses and stops at the
            // first match.
            if (status.StatusData as CommonStatus? == expectedStatus)
                return true;

            foreach (Status innerStatus in status.InnerStatuses)
            {
                if (IsExpectedFault(innerStatus, expectedStatus))
                    return true;
            }
            return false;
        }

        protected virtual void ValidateUserInput()
        {
            bool isValid = false;
            // The value is read under _mutualExclusive, but validity is applied under _validityLock after _mutualExclusive is released.
            lock (_mutualExclusive)
                isValid = Value != null && Value.Data != null;
            // Valid only when both Value and its Data are non-null.
            SetValueValidity(isValid);
        }

        public void SetValueValidity(bool isValid)
        {
            lock (_validityLock)
            {
                if (Value != null)
                    Value.SetValidity(isValid);
            }
        }

        public void UpdateValueSecondaryQuality(ValueData.QualityEnum secondaryQualityEnum)
        {
            lock (_validityLock)
            {
                if (Value != null)
                    Value.DataQuality.UpdateSecondaryQuality(secondaryQualityEnum);
            }
        }

        protected virtual void AssessBehaviorBeforeWriting()
        {
            // Runs AssessEditBehavior when no pre-edit action has run or in write-as-one format;
            // otherwise starts the write with the post-edit action without awaiting it, so this
            // method returns before that write finishes.
            if (!IsPreEditActionExecuted || InWriteAsOneFormat)
            {
                AssessEditBehavior();
            }
            else
            {
                Velledex.CCS.Async.TaskExtensions.FireAndForget(WriteValueWithInvokePostEditAction());
            }
        }

        public void UpdateSourceValue()
        {
            int flags = 0;
            // Requests the node's current value with flags set to zero.
            UidNode.GetValue(flags);
        }
        #endregion
    }
}
