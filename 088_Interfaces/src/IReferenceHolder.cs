using Velledex.CCS.Configuration.Interfaces.Items.Reference;

/// <summary>
/// Holds one reference being edited. HasChanges is settable, so the holder does not track edits
/// itself.
/// </summary>
public interface IReferenceHolder
{
	Reference Reference { get; set; }

	bool HasChanges { get; set; }
}
