using System;

namespace Velledex.CdbServices.FfLib.Interfaces
{
    /// <summary>
    /// Progress of an upload: the state text and the progress value.
    /// </summary>
    public class EventNewUploadStateSpecifier : EventArgs
    {
        public EventNewUploadStateSpecifier(string uploadState, IntPtr progress)
        {
            UploadState = uploadState;
            Progress = (uint) (ulong) progress;
        }

        public string UploadState { get; }

        public uint Progress { get; }
    }
}
