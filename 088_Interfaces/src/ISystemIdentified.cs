/*
 * Exposes the SystemId that identifies the implementing object.
 */
using Velledex.CCS.Common.Data;

public interface ISystemIdentified
{
	SystemId SystemId { get; }
}
