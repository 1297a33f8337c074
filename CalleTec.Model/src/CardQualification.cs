using System;

namespace CalleTec.Model
{
    /// <summary>
    /// One qualification on a card; ExpiryDate is null when it does not expire.
    /// </summary>
    public class CardQualification
    {
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        /// <summary>
        /// Falls back to Text when no separate name was set, since cards carry only the text.
        /// </summary>
        public string QualName
        {
            get { return qualName ?? text; }
            set { qualName = value; }
        }

        public DateTime? ExpiryDate
        {
            get { return expiryDate; }
            set { expiryDate = value; }
        }

        #region Backing Fields
        private string text;
        private string qualName;
        private DateTime? expiryDate;
        #endregion
    }
}
