/// <summary>
/// Turns an error text key into the text shown to the user. The text table is not part of this
/// build, so the key itself is returned as the text.
/// </summary>
public static class ErrorTextFormatter
{
    public static string ajt(string key)
    {
        return key;
    }
}
