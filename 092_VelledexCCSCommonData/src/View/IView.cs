/*
 * Identifies a view by its SystemId and its ViewEnum kind.
 */
namespace Velledex.CCS.Common.Data.View
{
    public interface IView
    {
        SystemId SystemId { get; }

        ViewEnum ViewEnum { get; }
    }
}
