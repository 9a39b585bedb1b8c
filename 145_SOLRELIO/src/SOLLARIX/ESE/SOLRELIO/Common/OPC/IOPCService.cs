namespace SOLLARIX.ESE.SOLRELIO.Common.OPC
{
    /// <summary>
    /// Marks a class that hosts an OPC server application.
    /// </summary>
    public interface IOPCService
    {
    }
}
