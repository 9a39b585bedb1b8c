/*
 * Describes a UIP's metadata: identity, name, path, two versions, and the style, platform and
 * runtime values declared in the enums alongside it.
 */
namespace Velledex.CCS.UipHosting.Interfaces
{
    using System;

    public interface IUipInformation
    {
        Guid Id { get; }

        string Name { get; }

        string Path { get; }

        Version Version { get; }

        Version FdiVersionSupported { get; }

        UipStyle Style { get; }

        UipPlatform Platform { get; }

        UipRuntimeId RuntimeId { get; }
    }
}
