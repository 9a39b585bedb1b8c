/*
 * Contract for listing the SystemId values of conventional devices as one sequence.
 */
using Velledex.CCS.Common.Data;
using System.Collections.Generic;

namespace Velledex.CCS.Conventional.Core.External
{
    public interface IConventionalDeviceCollectionService
    {
        IEnumerable<SystemId> GetAllConventionalDevices();

    }
}
