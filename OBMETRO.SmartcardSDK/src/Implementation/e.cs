#pragma warning disable CS8981 // the caller names this class e
namespace OBMETRO.SmartcardSDK
{
    /// <summary>
    /// Stands in for the hidden string accessor: each key returns itself as text.
    /// </summary>
    internal static class e
    {
        public static string di(int key)
        {
            return key.ToString();
        }
    }
}
