namespace OBMETRO.SmartcardSDK.Public
{
    /// <summary>
    /// READ is first and therefore the default; add new members after OTHER.
    /// </summary>
    public enum enumSwipeType
    {
        /// <summary>
        /// For IN and/or OUT
        /// </summary>
        READ,
        
        /// <summary>
        /// For IN only
        /// </summary>
        SWIPE_IN,
        
        /// <summary>
        /// for OUT only
        /// </summary>
        SWIPE_OUT,
        
        OTHER
    }
}
