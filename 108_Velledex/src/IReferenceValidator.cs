/*
 * Contract that gives a yes or no answer for a single Reference.
 */
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

public interface IReferenceValidator
{
    bool IsValidReference(Reference reference);
}
