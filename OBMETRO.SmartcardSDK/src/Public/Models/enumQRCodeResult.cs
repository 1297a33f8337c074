namespace OBMETRO.SmartcardSDK.Public.Models
{
    /// <summary>
    /// SUCCESS is zero and the default, so an unset result reads as success.
    /// </summary>
    public enum enumQRCodeResult
    {
        SUCCESS,
        QRCODE_EXPIRED,
        OFFLINE,
        TIMEOUT,
        SERVER_REJECTED,
        RETRY_LATER,
        SERVICE_ERROR,

        // Named by the desktop program; added last so the numbers above keep their values.
        BiometricRejectionNotConfiguredForNoMobile,
        CardHasNotBeenBiometrified
    }
}
