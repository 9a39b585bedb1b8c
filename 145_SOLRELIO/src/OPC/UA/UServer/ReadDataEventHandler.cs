namespace OPC.UA.UServer
{
    /// <summary>
    /// The signature of the handlers that read the current value of a named item.
    /// </summary>
    /// <param name="name">The name of the item.</param>
    public delegate Opc.Ua.DataValue ReadDataEventHandler(string name);
}
