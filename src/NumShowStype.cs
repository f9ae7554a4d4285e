/// <summary>
/// How a loading progress value is shown.
/// </summary>
public enum NumShowStype
{
    PRECENT,
}
