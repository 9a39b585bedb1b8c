namespace Velledex.CCS.InformationModel.Data
{
    /// <summary>
    /// An implementation returns true to let a reference pass and false to exclude it.
    /// </summary>
    public interface IFilter
    {
        /// <summary>
        ///  Check if reference is allowed by the filter
        /// </summary>
        /// <param name="referenceInfo">The reference to check</param>
        /// <returns><see cref="bool"/></returns>
        bool Validate(ReferenceInfo referenceInfo);
    }

    /// <summary>
    /// Both members are settable, so a reference can be retargeted after creation.
    /// </summary>
    public interface IReference
    {
        Node Target { get; set; }
        BaseReferenceType Type { get; set; }
    }
}
