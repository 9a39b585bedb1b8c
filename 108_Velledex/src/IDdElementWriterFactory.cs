/*
 * Contract that selects an IElementWriter for a given DdItem instance.
 */
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;

public interface IDdElementWriterFactory
{
    IElementWriter GetDdElementWriter(DdItem item);
}
