namespace CalleTec.Services.Clients.ECPhoto
{
    /// <summary>
    /// Nothing of this namespace is used; CardAppletControl imports it, and a namespace is only
    /// seen from another assembly through a type in it.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
