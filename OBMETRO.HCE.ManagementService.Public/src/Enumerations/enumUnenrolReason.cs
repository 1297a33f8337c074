namespace OBMETRO.HCE.ManagementService.Public.Enumerations
{
    /// <summary>
    /// Sent as a number in CardToUnEnrol, so new reasons must go at the end. EXPIRED and CANCELLED
    /// apply the retention days from the scheme config.
    /// </summary>
    public enum enumUnenrolReason
    {
        UNENROLLED_BY_USER,           // The user is unenrolling in the app interface
        EXPIRED,                      // The device is unenrolling because the expiry rule is being enforced as per the app config from server
        CANCELLED,                    // The device is unenrolling because the cancelled rule is being enforced as per the app config from server
        DEACTIVATED_BY_SERVER,        // The device is unenrolling because it has noticed in the manifest to deactivate and remove the card in response to an update from the portal.
        TRANSFERRED,                  // The device is unenrolling because the user has requested this card is to be transferred to this device
        SERVER_MANIFEST_CORRECTION   // The device is unenrolling because the server manifest has recorded a mismatch and requires a card be unenrolled to sort it out.
    }
}
