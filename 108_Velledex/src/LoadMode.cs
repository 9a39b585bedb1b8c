/// <summary>
/// Four load modes, None through Third, numbered 0 to 3.
/// </summary>
public enum LoadMode
{
    None = 0,
    First = 1,
    Second = 2,
    Third = 3,
}
