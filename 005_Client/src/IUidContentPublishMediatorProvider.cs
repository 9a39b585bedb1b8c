/*
 * Returns the mediator used to publish UID content.
 */
using Velledex.CCS.Client.Interfaces.Models;

public interface IUidContentPublishMediatorProvider
{
    IUidContentPublishMediator GetPublishMediator();
}
