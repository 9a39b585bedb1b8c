/*
 * Writes a file received in chunks and can then hand it to the operating system's default
 * application. A caller opens a session with BeginInitOpenDefaultApplication, which creates the
 * file at a path chosen by a subclass and returns a numeric handle. BeginWrite appends data under
 * that handle, and BeginFinish closes the stream and optionally launches the file. All three Begin
 * methods do their work synchronously and complete the async result before returning; the End
 * methods only collect it. Open streams stay in a concurrent dictionary keyed by handle until
 * Finish or Dispose closes them.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using Velledex.CCS.Common.Status;
using Velledex.UIPHosting;
using Fdi;
using Fdi.Frame.DefaultApplication;

namespace Velledex.CCS.UipHosting.UipRenderer.FdiClientServices
{
    /// <summary>
    /// Subclasses supply only GetFilePath; handle bookkeeping, writing and launching are shared
    /// here.
    /// </summary>
    public abstract class UipOpenDefaultApplicationService: IOpenDefaultApplication, IDisposable
    {
        /// <summary>
        /// Each entry owns an open write stream, and only Finish or Dispose close these streams.
        /// </summary>
        private readonly ConcurrentDictionary<uint, FileStream> _fileHandles = new ConcurrentDictionary<uint, FileStream>();

        /// <summary>
        /// Zero is reserved as the handle returned by a failed init, and Write and Finish reject
        /// it.
        /// </summary>
        private const uint InvalidHandle = 0u;
        //The file handle with values starting with 1
        private uint _nextFileHandle = 1;
        
        /// <summary>
        /// Guards only the handle counter and the Dispose sweep; individual dictionary operations
        /// rely on ConcurrentDictionary.
        /// </summary>
        private readonly object _fileHandlesLock =new object();

        protected abstract string GetFilePath(string suggestedFileName);

        /// <summary>
        /// "report.pdf" passes, while null, "" or "a/b.txt" fail, because '/' is among
        /// Path.GetInvalidFileNameChars.
        /// </summary>
        protected bool IsValidFileName(string suggestedFileName)
        {
            if (!string.IsNullOrEmpty(suggestedFileName) && (suggestedFileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0))
            {
                return true;
            }
            return false;
        }

        #region IOpenDefaultApplication members

        /// <summary>
        /// FileMode.Create overwrites any existing file at that path, and FileShare.None keeps
        /// other openers out until Finish. Any failure, including one from GetFilePath, completes
        /// the result with handle 0 and an FdiUnexpectedErrorException instead of throwing to the
        /// caller.
        /// </summary>
        public IAsyncResult BeginInitOpenDefaultApplication(string suggestedFileName, AsyncCallback callback, object asyncState)
        {


            //Create an asyncstate and Set it to processing completion callback
            var asyncResult = new AsyncResult<uint>(callback, asyncState);
            try
            {
                var fileStream = new FileStream(GetFilePath(suggestedFileName),FileMode.Create, FileAccess.Write, FileShare.None);

                uint fileHandle;

                // The post-increment under the lock gives concurrent callers distinct handles,
                // starting at 1.
                lock (_fileHandlesLock)
                {
                    //Ensure no filehandler is zero
                    fileHandle = _nextFileHandle++;
                }
                
                // The stream is registered only after its handle exists; without this step Write
                // and Finish would reject the handle as unknown.
                _fileHandles[fileHandle] = fileStream;

                //Set the async result with the file handler
                asyncResult.SetAsCompleted(fileHandle, null,  false);

            }
            catch (Exception e)
            {
                //catch exceptions and status them as exception
                asyncResult.SetAsCompleted(InvalidHandle, new FdiUnexpectedErrorException("Could not create or open file", e), false);
            }
            return asyncResult;
        }

        /// <summary>
        /// The whole buffer is written synchronously before the result completes with a normal
        /// Status. An unknown or zero handle throws FdiInvalidArgumentsException directly to the
        /// caller rather than through the async result.
        /// </summary>
        public IAsyncResult BeginWriteOpenDefaultApplication(uint fileHandle, byte[] data, AsyncCallback callback, object asyncState)
        {

            //Create an asyncstate and Set it to processing completion callback
            var asyncResult = new AsyncResult<Status>(callback, asyncState);

            if (!_fileHandles.ContainsKey(fileHandle) || fileHandle == InvalidHandle)
            {
                throw new FdiInvalidArgumentsException("FileHandle not found");
            }

            //Write to the file my writer
            _fileHandles[fileHandle].Write(data, 0, data.Length);

            //Set the async result with the file handler
            asyncResult.SetAsCompleted(new Status(null, StatusType.Normal, true), null, false);

            return asyncResult;
        }

        /// <summary>
        /// The stream is removed and closed before launching, so the file is fully written and no
        /// longer locked when the default application opens it.
        /// </summary>
        public IAsyncResult BeginFinishOpenDefaultApplication(uint fileHandle, bool doOpen, AsyncCallback callback, object asyncState)
        {

            //Create an asyncstate and Set it to processing completion callback
            var asyncResult = new AsyncResult<Status>(callback, asyncState);

            //Check if the handle exists in the dictionary and if it exists, remove it
            if (!_fileHandles.ContainsKey(fileHandle) || fileHandle == InvalidHandle)
            {
                throw new FdiInvalidArgumentsException("FileHandle not found");
            }

            // TryRemove lets only one caller take and close a given stream, even if two Finish
            // calls for the same handle pass the check above.
            if (_fileHandles.TryRemove(fileHandle, out var fileStream))
            {
                //Close the filewriter
                fileStream.Close();
            }

            if (doOpen)
            {
                //Open the file
                var process = new Process
                {
                    StartInfo = {FileName = fileStream.Name}, EnableRaisingEvents = true
                };

                // The file is deleted only when the launched process exits; with doOpen false the
                // file is closed and left on disk.
                process.Exited += delegate
                {
                    //Do not need the file anymore
                    File.Delete(fileStream.Name);
                };

                // The method does not wait for the process; the result completes as soon as it has
                // been started.
                process.Start();
            }

            //Set the async result with the file handler
            asyncResult.SetAsCompleted(new Status(null, StatusType.Normal, true), null, false);

            return asyncResult;
        }

        #endregion

        #region End Processing with result methods

        #region Implementation of IOpenDefaultApplication

        /// <summary>
        /// The cast requires a result created by BeginInitOpenDefaultApplication of this class; any
        /// other IAsyncResult throws InvalidCastException.
        /// </summary>
        public uint EndInitOpenDefaultApplication(IAsyncResult asyncResult)
        {
            return ((AsyncResult<uint>)asyncResult).EndInvoke();
        }

        public void EndWriteOpenDefaultApplication(IAsyncResult asyncResult)
        {
            //No need to do anything
            ((AsyncResult<Status>)asyncResult).EndInvoke();
        }

        public void EndFinishOpenDefaultApplication(IAsyncResult asyncResult)
        {
            //No need to do anything
            ((AsyncResult<Status>)asyncResult).EndInvoke();
        }

        #endregion

        #endregion

        /// <summary>
        /// Closes streams still open from unfinished sessions and resets numbering, so handles
        /// issued afterwards start again at 1. The files of those sessions remain on disk.
        /// </summary>
        public void Dispose()
        {
            //Close all open files
            lock (_fileHandlesLock)
            {
                //Set to initial state and release dictionary
                _nextFileHandle = 1;
                using (var fileStreams = _fileHandles.Values.GetEnumerator())
                {    
                    //Close all filewriters
                    while (fileStreams.MoveNext())
                    {
                        fileStreams.Current.Close();
                    }
                }
                _fileHandles.Clear();
            }
        }
    }
}
