/*
 * Content of a grid: a list of IUidVector items, each a heading with a value list, together with
 * orientation and handling values, height, width, label, help, validity and visibility.
 */
namespace Velledex.CCS.Client.Interfaces
{
    using Common.Data;
    using Results;

    public interface IUidGridContent : IUidContent
    {
        SingleResult<string> GetLabel();
        SingleResult<string> GetHelp();
        SingleResult<AttributeHandlingEnum> GetHandling();
        SingleResult<OrientationEnum> GetOrientation();
        ResultList<IUidVector> GetVectorList();

        SingleResult<HeightAndWidthEnum> GetHeight();

        SingleResult<HeightAndWidthEnum> GetWidth();

        SingleResult<bool> GetValidity();

        SingleResult<bool> GetVisibility();
    }
}
