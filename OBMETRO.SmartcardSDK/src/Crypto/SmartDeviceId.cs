namespace Obfuscation
{
    /// <summary>
    /// Stands in for the hidden charset constant: like the other hidden strings it holds its own name,
    /// whose ASCII characters a random IV key is drawn from.
    /// </summary>
    internal static class SmartDeviceId
    {
        public const string Charset_Cryptographfy_CryptoHelper_ALoB712D8f87d21klk99WEEED_ASDn81klJSSKSS_ASD90A79D = nameof(Charset_Cryptographfy_CryptoHelper_ALoB712D8f87d21klk99WEEED_ASDn81klJSSKSS_ASD90A79D);
    }
}
