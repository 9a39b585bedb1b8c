/*
 * A yes-or-no filter that decides whether a given log entry passes.
 */
using Velledex.Orthrus.Logger.LogComponents;

namespace Velledex.Orthrus.Logger
{
    public interface IOrthrusLoggingRule
    {
        bool ShouldAllow(OrthrusLogEntry entry);
    }
}
