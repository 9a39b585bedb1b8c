/*
 * Rejects every import request: each IFileImport member throws NotSupportedException immediately.
 * Callers get a synchronous failure, and no file is ever opened or read.
 */
using System;
using Fdi.Frame;
using Fdi.Frame.ImportExport;

namespace Velledex.CCS.UipHosting.UipRenderer.FdiClientServices
{
    public class UipFileImporterService : IFileImport
    {
        #region Implementation of IFileImport

        /// <summary>
        /// Because every Begin call already throws, the matching End methods can never receive a
        /// result produced by this class.
        /// </summary>
        public IAsyncResult BeginInitImport(string suggestedFileName, string filter, int suggestedFilterIndex, AsyncCallback callback, object asyncState)
        {
            throw new NotSupportedException();
        }

        public InitImportResponse EndInitImport(IAsyncResult asyncResult)
        {
            throw new NotSupportedException();
        }

        public IAsyncResult BeginReadImport(uint fileHandle, int maxLength, AsyncCallback callback, object asyncState)
        {
            throw new NotSupportedException();
        }

        public byte[] EndReadImport(IAsyncResult asyncResult)
        {
            throw new NotSupportedException();
        }

        public IAsyncResult BeginFinishImport(uint fileHandle, AsyncCallback callback, object asyncState)
        {
            throw new NotSupportedException();
        }

        public void EndFinishImport(IAsyncResult asyncResult)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
