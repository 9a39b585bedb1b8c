/*
 * Declares the system identifier and status pair that results such as WriteResult expose.
 */
namespace Velledex.CCS.InformationModel.Interfaces.Results
{
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.Status;

    public interface IResult
    {
        SystemId Id { get; set; }

        Status Status { get; set; }
    }
}
