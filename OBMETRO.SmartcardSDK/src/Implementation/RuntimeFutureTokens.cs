namespace System
{
    /// <summary>
    /// Stands in for the hidden string accessor: each key returns itself as text.
    /// </summary>
    internal static class RuntimeFutureTokens
    {
        public static string get(int key)
        {
            return key.ToString();
        }
    }
}
