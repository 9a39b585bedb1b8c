/// <summary>
/// Contract that exposes a string key and writes from parameter arguments into by-reference read
/// info.
/// </summary>
public interface IStateWriter
{
    string GetStateKey();
    void WriteState(ParameterArguments arguments, ref AttributeReadInfo readInfo);
}
