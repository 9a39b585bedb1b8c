/*
 * Carries one HART request to the host comm: the outgoing bytes, fixed at construction, the reply
 * bytes set later, and a completion state that starts at NotStarted. RequestTimeout, an override
 * of HostSpecifierBase, moves a request that had not finished to CompletedNoResponse and leaves
 * finished ones as they are.
 */
using System;

namespace Velledex.CCS.Communication.Hsi.Interfaces
{
    public class HartHostSpecifier : HostSpecifierBase
    {
        private HartCompletion _completionState;
        private byte[] _hartMessageToDevice;
        private byte[] _hartMessageFromDevice;

        public byte[] HartMessageToDevice { get => _hartMessageToDevice; private set => _hartMessageToDevice = value; }

        public byte[] HartMessageFromDevice { get => _hartMessageFromDevice; set => _hartMessageFromDevice = value; }

        private readonly object _myLockObject = new object();

        public HartCompletion HartCompletionState
        {
            get => _completionState;

            set
            {
                // The setter serializes writers with this lock; the getter reads the field without
                // it.
                lock (_myLockObject)
                {
                    _completionState = value;
                }
            }
        }

        public HartHostSpecifier(byte[] hartMessageToDevice, uint timeoutMs, string hostpath ) : base(timeoutMs, hostpath)
        {
            if (hartMessageToDevice == null)
                throw new ArgumentNullException(nameof(hartMessageToDevice));

            HartMessageToDevice = hartMessageToDevice;
            HartCompletionState = HartCompletion.NotStarted;
        }

        /// <summary>
        /// Runs on timeout: a request still Busy becomes CompletedNoResponse, while one already
        /// CompletedSuccess keeps its state.
        /// </summary>
        public override void RequestTimeout(object state)
        {
            switch (HartCompletionState)
            {
                case HartCompletion.CompletedSuccess:
                case HartCompletion.CompletedNoResponse:
                case HartCompletion.CompletedOtherError:
                    break;

                case HartCompletion.NotStarted:
                case HartCompletion.Busy:
                case HartCompletion.DRInitiated:
                case HartCompletion.DRRunning:
                    HartCompletionState = HartCompletion.CompletedNoResponse;
                    break;

                // Any other state, such as DRDead or the states listed after CompletedOtherError,
                // hits Debug.Assert, which acts only in debug builds, and keeps its value.
                default:
                    System.Diagnostics.Debug.Assert(false);
                    break;
            }
        }
    }
}
