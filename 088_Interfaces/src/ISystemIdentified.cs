using Velledex.VELRANEX.Common.Data;

public interface ISystemIdentified
{
	SystemId SystemId { get; }
}
