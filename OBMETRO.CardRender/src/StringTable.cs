/// <summary>
/// Stands in for the hidden string table: each lookup returns its own key as text.
/// </summary>
internal static class StringTable
{
    public static string Get(int key)
    {
        return key.ToString();
    }

    public static string bv(int key)
    {
        return key.ToString();
    }
}
