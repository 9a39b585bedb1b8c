using System;

public class CommandPayload
{
    /// <summary>
    /// Constuctor
    /// </summary>
    /// <param name="commandDefinition">Command definition</param>
    /// <param name="dataBytes">Data bytes</param>
    public CommandPayload(ReferenceCommandRequest commandDefinition, byte[] dataBytes)
    {
        if (commandDefinition == null)
        {
            throw new ArgumentNullException(nameof(commandDefinition));
        }

        if (dataBytes == null)
        {
            throw new ArgumentNullException(nameof(dataBytes));
        }

        // Both checks run before any property is set, so a failed check never leaves a partly
        // built payload.
        this.Definition = commandDefinition;
        // The array is stored as given, so changes the caller makes to it afterwards show through
        // Payload.
        this.Payload = dataBytes;
    }

    /// <summary>
    /// Gets Command definition
    /// </summary>
    public ReferenceCommandRequest Definition { get; private set; }

    /// <summary>
    /// Gets command data bytes
    /// </summary>
    public byte[] Payload { get; private set; }
}
