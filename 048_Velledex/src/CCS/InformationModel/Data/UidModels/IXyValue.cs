namespace Velledex.CCS.InformationModel.Data.UidModels
{
    /// <summary>
    /// One X or Y value of a waveform's data or key points: a device variable (Variable) or a
    /// fixed value (Constant). Readers tell the kinds apart by type.
    /// </summary>
    public interface IXyValue
    {
    }
}
