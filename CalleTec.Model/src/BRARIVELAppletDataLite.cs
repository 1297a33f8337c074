/*
 * Holds only the columns of a stored scan needed to send it again, so the status query can read
 * rows without their images; the property names match the CardScans columns, which is how
 * GetAllByStatus fills them.
 */
using System;

namespace CalleTec.Model
{
    /// <summary>
    /// The few fields of a stored scan needed to send it again.
    /// </summary>
    public class BRARIVELAppletDataLite
    {
        public Guid Id
        {
            get { return id; }
            set { id = value; }
        }

        public CardReadType CardReadType
        {
            get { return cardReadType; }
            set { cardReadType = value; }
        }

        public string QRText
        {
            get { return qrText; }
            set { qrText = value; }
        }

        /// <summary>
        /// Keep this name: the context stores SwipeDateTime in a column named SwipeDateTimeUTC.
        /// </summary>
        public DateTime SwipeDateTimeUTC
        {
            get { return swipeDateTimeUTC; }
            set { swipeDateTimeUTC = value; }
        }

        #region Backing Fields
        private Guid id;
        private CardReadType cardReadType;
        private string qrText;
        private DateTime swipeDateTimeUTC;
        #endregion
    }
}
