using System;

/// <summary>
/// A node that can be bookmarked: it names the generator that writes its bookmark UID.
/// </summary>
public interface IBookmarkable
{
    /// <summary>
    /// The UID generator type that writes this node's bookmark.
    /// </summary>
    Type BookmarkGeneratorType { get; }
}
