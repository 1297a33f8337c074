namespace CalleTec.Data
{
    /// <summary>
    /// What a "don't ask again" confirmation is about; each mode has its own stored setting.
    /// </summary>
    public enum ConfirmationMode
    {
        RenewCard,
        DigitalCertificate
    }
}
