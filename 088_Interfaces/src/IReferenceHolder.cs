using Velledex.CCS.Configuration.Interfaces.Items.Reference;

/// <summary>
/// Holds one reference being edited. The enabled flag is settable, so the holder does not track edits
/// itself.
/// </summary>
public interface IReferenceHolder
{
	Reference GetReference();

	void SetReference(Reference value);

	bool GetEnabled();

	void SetEnabled(bool value);
}
