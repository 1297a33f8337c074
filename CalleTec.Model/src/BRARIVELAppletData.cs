using System;
using System.Collections.Generic;
using System.Linq;

namespace CalleTec.Model
{
    /// <summary>
    /// One card as read from a smartcard, a QR code or a search, with the state of its scan. Times
    /// are kept in UTC; the read-only properties derive from the stored fields.
    /// </summary>
    public class BRARIVELAppletData
    {
        /// <summary>
        /// Integration identifier of the CITB course results (the one the CITB tab searches).
        /// </summary>
        private const string CitbAppletName = "CTB";

        #region Properties
        /// <summary>
        /// Key of the stored scan.
        /// </summary>
        public Guid Id
        {
            get { return id; }
            set { id = value; }
        }

        public string ID
        {
            get { return cardID; }
            set { cardID = value; }
        }

        public string RegNo
        {
            get { return regNo; }
            set { regNo = value; }
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public string Initial
        {
            get { return initial; }
            set { initial = value; }
        }

        public string Surname
        {
            get { return surname; }
            set { surname = value; }
        }

        public string Firstname
        {
            get { return firstname; }
            set { firstname = value; }
        }

        public string LogoID
        {
            get { return logoID; }
            set { logoID = value; }
        }

        /// <summary>
        /// Expiry as printed on the card; ExpiryDate holds it parsed, when it could be.
        /// </summary>
        public string ExpiryDateStr
        {
            get { return expiryDateStr; }
            set { expiryDateStr = value; }
        }

        public DateTime? ExpiryDate
        {
            get { return expiryDate; }
            set { expiryDate = value; }
        }

        public string CancelledDateStr
        {
            get { return cancelledDateStr; }
            set { cancelledDateStr = value; }
        }

        public string SuspendedDateStr
        {
            get { return suspendedDateStr; }
            set { suspendedDateStr = value; }
        }

        public string Colour
        {
            get { return colour; }
            set { colour = value; }
        }

        public string Scheme
        {
            get { return scheme; }
            set { scheme = value; }
        }

        public string SchemeId
        {
            get { return schemeId; }
            set { schemeId = value; }
        }

        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        public string IssuedBy
        {
            get { return issuedBy; }
            set { issuedBy = value; }
        }

        public string Foil
        {
            get { return foil; }
            set { foil = value; }
        }

        public string Top
        {
            get { return top; }
            set { top = value; }
        }

        public string Bottom
        {
            get { return bottom; }
            set { bottom = value; }
        }

        public string PrintDateStr
        {
            get { return printDateStr; }
            set { printDateStr = value; }
        }

        public DateTime? PrintDate
        {
            get { return printDate; }
            set { printDate = value; }
        }

        public string Env
        {
            get { return env; }
            set { env = value; }
        }

        public string QRText
        {
            get { return qrText; }
            set { qrText = value; }
        }

        public string SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; }
        }

        public string RejectedMessage
        {
            get { return rejectedMessage; }
            set { rejectedMessage = value; }
        }

        /// <summary>
        /// Time of the scan, in UTC.
        /// </summary>
        public DateTime SwipeDateTime
        {
            get { return swipeDateTime; }
            set { swipeDateTime = value; }
        }

        /// <summary>
        /// Time, in UTC, at which a scan first stored offline was completed online.
        /// </summary>
        public DateTime? OfflineUpdatedSwipeDateTime
        {
            get { return offlineUpdatedSwipeDateTime; }
            set { offlineUpdatedSwipeDateTime = value; }
        }

        public bool SyncAttempted
        {
            get { return syncAttempted; }
            set { syncAttempted = value; }
        }

        public bool OfflineRead
        {
            get { return offlineRead; }
            set { offlineRead = value; }
        }

        public bool Viewed
        {
            get { return viewed; }
            set { viewed = value; }
        }

        public byte[] PhotoBytes
        {
            get { return photoBytes; }
            set { photoBytes = value; }
        }

        public byte[] FrontCardRenderBytes
        {
            get { return frontCardRenderBytes; }
            set { frontCardRenderBytes = value; }
        }

        public byte[] BackCardRenderBytes
        {
            get { return backCardRenderBytes; }
            set { backCardRenderBytes = value; }
        }

        public byte[] ThumbnailBytes
        {
            get { return thumbnailBytes; }
            set { thumbnailBytes = value; }
        }

        public List<CardQualification> CardQualifications
        {
            get { return cardQualifications; }
            set { cardQualifications = value; }
        }

        public List<string> Tests
        {
            get { return tests; }
            set { tests = value; }
        }

        public Dictionary<string, string> CustomDataFields
        {
            get { return customDataFields; }
            set { customDataFields = value; }
        }

        /// <summary>
        /// Values handed to the card renderer, by placeholder name.
        /// </summary>
        public Dictionary<string, string> RenderData
        {
            get { return renderData; }
            set { renderData = value; }
        }

        public List<ThirdPartyAppletData> ThirdPartyAppletsData
        {
            get { return thirdPartyAppletsData; }
            set { thirdPartyAppletsData = value; }
        }

        public CardScanStatus CardScanStatus
        {
            get { return cardScanStatus; }
            set { cardScanStatus = value; }
        }

        public CardReadType CardReadType
        {
            get { return cardReadType; }
            set { cardReadType = value; }
        }

        /// <summary>
        /// The member details the QR code service returned for the scan, as the SDK gives them.
        /// </summary>
        public object QRInfo
        {
            get { return qrInfo; }
            set { qrInfo = value; }
        }

        #endregion

        #region Computed Properties

        /// <summary>
        /// SwipeDateTime in local time. A time read back from the store has no kind and is taken
        /// as UTC.
        /// </summary>
        public DateTime SwipeDateTimeLocal
        {
            get { return swipeDateTime.ToLocalTime(); }
        }

        /// <summary>
        /// OfflineUpdatedSwipeDateTime in local time, or null when the scan was never updated.
        /// </summary>
        public DateTime? OfflineUpdatedSwipeDateTimeLocal
        {
            get { return offlineUpdatedSwipeDateTime?.ToLocalTime(); }
        }

        /// <summary>
        /// True when the card data was read and stored.
        /// </summary>
        public bool Successful
        {
            get { return cardScanStatus == CardScanStatus.Written || cardScanStatus == CardScanStatus.Successful; }
        }

        /// <summary>
        /// True when the scan waits to be sent again once online.
        /// </summary>
        public bool Pending
        {
            get { return cardScanStatus == CardScanStatus.WriteFailed || cardScanStatus == CardScanStatus.Pending; }
        }

        /// <summary>
        /// True when the card expires on the last day of a month, e.g. 30 June.
        /// </summary>
        public bool MonthEndExpiryDate
        {
            get { return expiryDate.HasValue && expiryDate.Value.AddDays(1).Day == 1; }
        }

        public bool HasQualifications
        {
            get { return cardQualifications != null && cardQualifications.Count > 0; }
        }

        /// <summary>
        /// True when the card carries a third-party applet other than the CITB one.
        /// </summary>
        public bool HasCourseSight
        {
            get { return thirdPartyAppletsData != null && thirdPartyAppletsData.Any(a => a.AppletName != CitbAppletName); }
        }

        /// <summary>
        /// True when the card carries the CITB applet.
        /// </summary>
        public bool HasCITB
        {
            get { return thirdPartyAppletsData != null && thirdPartyAppletsData.Any(a => a.AppletName == CitbAppletName); }
        }

        #endregion

        #region Backing Fields
        private Guid id;
        private string cardID;
        private string regNo;
        private string title;
        private string initial;
        private string surname;
        private string firstname;
        private string logoID;
        private string expiryDateStr;
        private DateTime? expiryDate;
        private string cancelledDateStr;
        private string suspendedDateStr;
        private string colour;
        private string scheme;
        private string schemeId;
        private string type;
        private string issuedBy;
        private string foil;
        private string top;
        private string bottom;
        private string printDateStr;
        private DateTime? printDate;
        private string env;
        private string qrText;
        private string serialNumber;
        private string rejectedMessage;
        private DateTime swipeDateTime;
        private DateTime? offlineUpdatedSwipeDateTime;
        private bool syncAttempted;
        private bool offlineRead;
        private bool viewed;
        private byte[] photoBytes;
        private byte[] frontCardRenderBytes;
        private byte[] backCardRenderBytes;
        private byte[] thumbnailBytes;
        private List<CardQualification> cardQualifications;
        private List<string> tests;
        private Dictionary<string, string> customDataFields;
        private Dictionary<string, string> renderData;
        private List<ThirdPartyAppletData> thirdPartyAppletsData;
        private CardScanStatus cardScanStatus;
        private CardReadType cardReadType;
        private object qrInfo;
        #endregion
    }
}
