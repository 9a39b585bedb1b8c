namespace Velledex.Utilities.Common
{
    /// <summary>
    /// The field protocol of a device shown on a device screen. No member is 0, so an unset value
    /// matches none of them.
    /// </summary>
    public enum Protocol
    {
        Hart = 1,
        FoundationFieldbus = 2,
        Gpe = 3,

        // Other spellings of the members above.
        HART = Hart,
        Foundation_Fieldbus = FoundationFieldbus,
        FIELDBUS_FOUNDATION = FoundationFieldbus,
        GPE = Gpe,
    }
}
