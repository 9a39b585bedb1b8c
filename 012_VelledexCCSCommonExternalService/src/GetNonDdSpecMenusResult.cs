/*
 * Pairs a status with a sequence of menu names, both set only by the constructor.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Common.ExternalServices.PackageServices.Interfaces
{
    public class GetNonDdSpecMenusResult
    {
        public Status.Status Status { get; private set; }
        /// <summary>
        /// Keeps the caller's sequence reference, so readers see its contents as they are when it
        /// is enumerated.
        /// </summary>
        public IEnumerable<string> Menus { get; private set; }

        public GetNonDdSpecMenusResult(Status.Status status, IEnumerable<string> menus)
        {
            Status = status;
            Menus = menus;
        }
    }
}
