namespace Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage
{
    /// <summary>
    /// An INTEGER variable in the workspace storage.
    /// </summary>
    public interface IIntegerVariable : IVariable
    {
    }

    /// <summary>
    /// An UNSIGNED_INTEGER variable in the workspace storage.
    /// </summary>
    public interface IUnsignedVariable : IVariable
    {
    }

    /// <summary>
    /// A FLOAT variable in the workspace storage.
    /// </summary>
    public interface IFloatVariable : IVariable
    {
    }

    /// <summary>
    /// A DOUBLE variable in the workspace storage.
    /// </summary>
    public interface IDoubleVariable : IVariable
    {
    }

    /// <summary>
    /// An ENUMERATED variable in the workspace storage.
    /// </summary>
    public interface IEnumeratedVariable : IVariable
    {
    }

    /// <summary>
    /// A BIT_ENUMERATED variable in the workspace storage.
    /// </summary>
    public interface IBitEnumeratedVariable : IVariable
    {
    }

    /// <summary>
    /// A variable holding a string (ASCII, EUC, packed ASCII, password, visible) in the workspace storage.
    /// </summary>
    public interface IStringTypeVariable : IVariable
    {
    }

    /// <summary>
    /// An ASCII string variable in the workspace storage.
    /// </summary>
    public interface IAsciiVariable : IStringTypeVariable
    {
    }

    /// <summary>
    /// An EUC string variable in the workspace storage.
    /// </summary>
    public interface IEucVariable : IStringTypeVariable
    {
    }

    /// <summary>
    /// A packed ASCII string variable in the workspace storage.
    /// </summary>
    public interface IPackedAsciiVariable : IStringTypeVariable
    {
    }

    /// <summary>
    /// A password string variable in the workspace storage.
    /// </summary>
    public interface IPasswordVariable : IStringTypeVariable
    {
    }

    /// <summary>
    /// A visible string variable in the workspace storage.
    /// </summary>
    public interface IVisibleVariable : IStringTypeVariable
    {
    }

    /// <summary>
    /// A bit string variable in the workspace storage.
    /// </summary>
    public interface IBitStringVariable : IVariable
    {
    }

    /// <summary>
    /// An octet string variable in the workspace storage.
    /// </summary>
    public interface IOctetVariable : IVariable
    {
    }

    /// <summary>
    /// A DATE variable in the workspace storage.
    /// </summary>
    public interface IDateVariable : IVariable
    {
    }

    /// <summary>
    /// A DATE_AND_TIME variable in the workspace storage.
    /// </summary>
    public interface IDateTimeVariable : IVariable
    {
    }

    /// <summary>
    /// A TIME variable in the workspace storage.
    /// </summary>
    public interface ITimeVariable : IVariable
    {
    }

    /// <summary>
    /// A TIME_VALUE variable in the workspace storage.
    /// </summary>
    public interface ITimeValueVariable : IVariable
    {
    }

    /// <summary>
    /// A DURATION variable in the workspace storage.
    /// </summary>
    public interface IDurationVariable : IVariable
    {
    }

    /// <summary>
    /// An INDEX variable, whose value indexes an array, a list or a collection in the workspace storage.
    /// </summary>
    public interface IIndexVariable : IVariable
    {
    }

    /// <summary>
    /// An index variable into a value array in the workspace storage.
    /// </summary>
    public interface IValueArrayIndex : IIndexVariable
    {
    }

    /// <summary>
    /// An index variable into a reference array in the workspace storage.
    /// </summary>
    public interface IReferenceArrayIndex : IIndexVariable
    {
    }

    /// <summary>
    /// An index variable into a list in the workspace storage.
    /// </summary>
    public interface IListIndex : IIndexVariable
    {
    }
}
