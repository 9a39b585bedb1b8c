#region Using Clauses

using Velledex.Utilities.Common.Events;
#endregion

/// <summary>
/// CompositePresentationEvent carrying an object payload.
/// </summary>
internal class ObjectPresentationEvent : CompositePresentationEvent<object>
{
}
