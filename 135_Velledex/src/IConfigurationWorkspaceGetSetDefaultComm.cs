using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// The members carry explicit numeric values 0 to 3, so renumbering them changes any value already
/// stored or sent as a number.
/// </summary>
public enum ModeKind
{
    Default = 0,

    Alternate = 1,

    Extended = 2,

    Reserved = 3,
}

/// <summary>
/// Resolves the non-value item affected by a changed value.
/// </summary>
public interface IValueChangeResolver
{
    /// <summary>
    /// Tries to resolve the non-value item reference for a changed value.
    /// </summary>
    /// <param name="args">Value changed arguments</param>
    /// <param name="notificationService">present external notification service</param>
    /// <param name="idedNonValueItemReferenceId">IdedNonValueItemReferenceIdentifier</param>
    bool TryResolveNonValueReference(ValueChangedEventArgs args, INotificationService notificationService, out IdedNonValueItemReferenceIdentifier idedNonValueItemReferenceId);
}
