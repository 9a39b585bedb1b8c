using System;

namespace Velledex.CdbServices.FfLib.Interfaces
{
    /// <summary>
    /// Argument of a stack event that carries no data.
    /// </summary>
    public class EventEmpty : EventArgs
    {
    }
}
