/*
 * Contract for producing a ready-to-use NLog layout of type T.
 */
using NLog.Layouts;

namespace Velledex.Orthrus.Logger
{
    public interface ICanBuildLayouts<T> where T : Layout
    {
        T BuildLayout();
    }
}
