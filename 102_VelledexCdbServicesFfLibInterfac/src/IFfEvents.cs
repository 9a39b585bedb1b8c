/*
 * Events that a library instance raises about host and device uploads, a new LAS, the live list,
 * new nodes, system management errors, block static data and the upload state. Each event uses
 * EventHandler<T> with an argument type of its own.
 */
using System;

namespace Velledex.CdbServices.FfLib.Interfaces
{
    public interface IFfEvents
    {
        event EventHandler<EventEmpty> EhHostUploadComplete;
        event EventHandler<EventHostUploadAbortedSpecifier> EhHostUploadAborted;
        event EventHandler<EventNewLasSpecifier> EhNewLasEvent;
        event EventHandler<EventEmpty> EhNewLiveList;
        event EventHandler<EventNewNodeSpecifier> EhNewNodeEvent;
        event EventHandler<EventDeviceUploadCompleteSpecifier> EhDeviceUploadComplete;
        event EventHandler<EventDeviceUploadAbortedSpecifier> EhDeviceUploadAborted;
        event EventHandler<EventSystemManagementErrorSpecifier> EhSystemManagementError;
        /// <summary>
        /// These two events share one argument type, so a single handler method can be attached to
        /// both.
        /// </summary>
        event EventHandler<EventNewBlockStaticRevSpecifier> EBlockStaticDataChanged;
        event EventHandler<EventNewBlockStaticRevSpecifier> EBlockStaticDataChangedAndReread;
        event EventHandler<EventNewUploadStateSpecifier> EhNewUploadState;
    }

}
