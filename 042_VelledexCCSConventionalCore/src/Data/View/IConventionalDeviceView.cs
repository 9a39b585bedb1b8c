using Velledex.CCS.Common.Data.View;

namespace Velledex.CCS.Conventional.Core.Data.View
{
    /// <summary>
    /// The data view of a conventional device: its system id and view kind.
    /// </summary>
    public interface IConventionalDeviceView : IView
    {
    }
}
