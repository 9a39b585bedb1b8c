/*
 * Handles confirmations for a blocking request. Positive confirmations take their status and id
 * from the event, negative ones receive them directly, and both go through ConfirmReceived.
 * ConfirmReceived stores the status only when the entry registered under that id still has a live
 * weak reference, then resumes the waiter for that id.
 */
using System;
using System.Threading;
using System.Diagnostics;
using Velledex.CdbServices.CdbHrdwInterfaces;

namespace Velledex.CdbServices.CdbHrdwImplementation
{
    // **************************************************************************
    // Global CDB class
    public sealed partial class CdbApiManager
    {
        public partial class SyncConfirmation : BlockingCall
        {

            #region Methods & Functions

            // ----------------------------------------------------------------------------
            // Processes confirmation. Repetitive confirmation is not expected.
            protected void
            ConfirmReceived(EStatus status, byte uniqueId)
            {
                
                // The id indexes m_IdAcknList directly. The waiter is resumed below even when the
                // reference is dead, and in that case the status is left unchanged.
                WeakReference reference = m_IdAcknList[uniqueId].reference;
                if (reference is null == false && reference.IsAlive == true)
                {
                    m_Status = status;
                }

                string text = ToString() + "ConfirmReceived()";
                text += "\n\tStatus: " + m_Status.ToString();
                CdbApiManager.Log(text, null, TraceEventType.Information, EVerbosity.Minor);

                ResumeAsync(uniqueId);

            }

            // ----------------------------------------------------------------------------
            internal void
            ConfirmPositiveReceived(ref CEvCdbCnf evConfirm)
            {

                string text = ToString() + ": PostiveConfirmation";
                CdbApiManager.Log(text, null, TraceEventType.Information, EVerbosity.Normal);
                // The status and the id both come from the confirmation event; the id comes from
                // its handle.
                ConfirmReceived(evConfirm.m_Status, evConfirm.m_Handle.m_UniqueId);
            }

            // ----------------------------------------------------------------------------
            internal void
            ConfirmNegativeReceived(EStatus status, byte uniqueId)
            {


                string text = ToString() + ": NegativeConfirmation";
                CdbApiManager.Log(text, null, TraceEventType.Information, EVerbosity.Normal);
                ConfirmReceived(status, uniqueId);
            }



            #endregion

            #region Member

            // ASCII 0 - unallocated
            protected byte m_RequestId = 0;

            // To avoid deadlock. Whenever thread is waiting, reading is allowed,
            // but not any other writing operations.
            private readonly object _mThisLock = new object();

            private bool _mWaitForConfirmation = true;
            /// <summary>
            /// The delegate is bound to TimeOut once, so the same instance is reused instead of
            /// being created for each timer.
            /// </summary>
            private readonly TimerCallback _mTimeOutDelegate = TimeOut;

            #endregion
        }
    }
}
