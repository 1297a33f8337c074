namespace CalleTec.Model
{
    /// <summary>
    /// A device the app reads cards with, as listed in the settings.
    /// </summary>
    public class CardReader
    {
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Status
        {
            get { return status; }
            set { status = value; }
        }

        public CardReaderType ReaderType
        {
            get { return readerType; }
            set { readerType = value; }
        }

        #region Backing Fields
        private string name;
        private string status;
        private CardReaderType readerType;
        #endregion
    }
}
