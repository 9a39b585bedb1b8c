/*
 * Pairs a UIP Guid with an instance Guid; implementations define equality.
 */
namespace Velledex.CCS.UipHosting.Interfaces
{
    using System;

    public interface IUipInstanceId : IEquatable<IUipInstanceId>
    {
        Guid UipId { get; }

        Guid InstanceId { get; }
    }
}
