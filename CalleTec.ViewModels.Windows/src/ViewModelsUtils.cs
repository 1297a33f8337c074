namespace CalleTec.ViewModels.Utils
{
    /// <summary>
    /// The views import this namespace but use nothing of it. A namespace exists in another
    /// assembly only when it holds a type, so this empty class keeps their using valid.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}
