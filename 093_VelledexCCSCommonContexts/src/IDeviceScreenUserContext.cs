/*
 * Adds a name that can be read and set to a user context.
 */
namespace Velledex.CCS.Common.Contexts
{
    public interface IDeviceScreenUserContext: IUserContext
    {
        string Name { get; set; }
    }
}
