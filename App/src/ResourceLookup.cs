/// <summary>
/// Looks up the program's resource strings by number. The string table is not part of this build,
/// so each lookup returns its own key, the number, as text.
/// </summary>
public static class ResourceLookup
{
    public static string ft(int key)
    {
        return key.ToString();
    }

    public static string GetString(int key)
    {
        return key.ToString();
    }
}
