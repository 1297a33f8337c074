namespace CalleTec.Model
{
    /// <summary>
    /// Stages of a card read, in the order they normally occur, from waiting through to complete.
    /// </summary>
    public enum ReaderStatus
    {
        // NFCReader is waiting to read nexy qualification card swipe
        Waiting,

        // NFCReader found a nexy qualification card and is retrieving the data from the card
        Syncing,

        // NFCReader or Webcam has synced with the nexy qualification card
        // and is gathering qualification data from the DB
        Reading,

        // NFCReader is reporting that the card has been rejected for some reason
        // The Reject property will contain the reject reason                
        Rejected,

        // Indicates that we have a 'package' with data to dislpay
        // Typically CardModel, CardholderModel, QualificationModelList
        Complete
    }
}
