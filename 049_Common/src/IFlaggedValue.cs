/// <summary>
/// Contract that pairs a NameList value with an enabled flag, each with its own getter and setter.
/// </summary>
public interface IFlaggedValue
{
    NameList GetValue();

    void SetValue(NameList value);

    bool IsEnabled();

    void SetEnabled(bool enabled);
}
