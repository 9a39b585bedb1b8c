/*
 * Implements IReferenceHolder by storing a Reference and an enabled flag, each with its own get
 * and set methods. The constructor fills both fields through those same setters.
 */
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

internal class ReferenceSetting : IReferenceHolder
{
    private Reference reference;

    private bool enabled;

    public Reference GetReference()
    {
        return this.reference;
    }

    public void SetReference(Reference value)
    {
        this.reference = value;
    }

    public bool GetEnabled()
    {
        return this.enabled;
    }

    public void SetEnabled(bool value)
    {
        this.enabled = value;
    }

    public ReferenceSetting(Reference associatedItem, bool enabled)
    {
        this.SetReference(associatedItem);
        this.SetEnabled(enabled);
    }
}
