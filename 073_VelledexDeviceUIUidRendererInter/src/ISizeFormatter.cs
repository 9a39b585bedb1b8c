using System;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// Defines behaviours to format and return the espan from a passed in image size.
    /// </summary>
    public interface ISizeFormatter<TXSpan, TYSpan, in TSizeEnum>
    {
        /// <summary>
        /// Maps a size value to an X and Y span pair.
        /// </summary>
        Tuple<TXSpan,TYSpan> GetSize(TSizeEnum size);
    }
}
