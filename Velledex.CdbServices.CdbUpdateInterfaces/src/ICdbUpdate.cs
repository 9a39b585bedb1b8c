using System;
using System.IO;

namespace Velledex.CdbServices.CdbUpdateInterfaces
{
    /// <summary>
    /// Firmware update of the CDB board: Hornet main CPU image (.bin) and PIC co-processor image (.hex).
    /// </summary>
    public interface ICdbUpdate
    {
        event EventHandler<DownloadProgressUpdateArgs> evDownloadProgressUpdate;
        event EventHandler evAbortDownloadComplete;

        EStatus Download(Stream hornetBinStream, Stream picHexStream);
        void AbortDownload();
        EStatus CheckPicBootBlkVersion();
    }
}
