internal static class AssemblyVersionInfo
{
    public const string CurrentVersion = "1.02.334.6";
    public const string CurrentFileVersion = "1.02.334.6";
    public const string Copyright = "Copyright © 2004-2013 OPC Foundation, Inc";
}
