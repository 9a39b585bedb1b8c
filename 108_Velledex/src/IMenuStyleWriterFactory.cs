/*
 * Contract that selects an IElementWriter for a given ImsMenuStyle value.
 */
using Velledex.CCS.InformationModel.Fdi.Interfaces;

public interface IMenuStyleWriterFactory
{
    IElementWriter GetMenuStyleWriter(ImsMenuStyle menuStyle);
}
