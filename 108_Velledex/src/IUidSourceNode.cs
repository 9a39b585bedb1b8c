using System;

/// <summary>
/// A node whose UID is built by one generator (a bookmarked UID): the generator type picks the element writer
/// that rebuilds the UID and the element name it is written under.
/// </summary>
public interface IUidSourceNode
{
    Type GeneratorType { get; }
}
