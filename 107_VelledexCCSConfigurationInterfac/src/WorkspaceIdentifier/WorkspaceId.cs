namespace Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier
{
    /// <summary>
    /// Device is 0, so an unset WorkspaceId reads as Device.
    /// </summary>
    public enum  WorkspaceId
    {
        Device,

        Edit,

        Method,

        Download,

        Upload,
        
        Unused,

        TransferConfigWorkspace,

        // Other spellings of the members above.
        Offline = Device,
        Online = Device,
        Camera = Device,
        CameraSVN = Device,
        FieldbusConfiguration = Device,
        MainWorkspace = Device,
        Modified = Edit,
        Target = Edit,
        Mock = Unused,
        DownLoadToInstrumentWorkspace = Download,
        ModifiableWorkspace = Download,
        UpLoadFromInstrumentWorkspace = Upload,
        EnterpriseMethodWorkspace = Method,
        UnImplicit = Method,
        WorkspaceIdTypeRelativeContained = Method,
        Current = Device,
        DD = Device,
        Primary = Device,
        WORKSPACE_NOT_ASSOCIATED_ID_0 = Device,
    }
}
