/// <summary>
/// Defines fixed integer codes for eight modem commands, numbered 0 to 7, and three verbosity
/// levels, numbered 0 to 2.
/// </summary>
public enum ModemCommand
{
    Reset = 0,

    Connect = 1,

    Disconnect = 2,

    Read = 3,

    Write = 4,

    Status = 5,

    Configure = 6,

    Identify = 7
}

public enum Verbosity
{
    Quiet = 0,

    Normal = 1,

    Verbose = 2
}
