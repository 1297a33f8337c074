/*
 * Reads cards from QR strings through the smartcard client and turns each outcome into an applet
 * data record, stored through the card scan service when persistence is on. Each outcome also
 * triggers a user message and a refresh callback. The constructor resolves the service and starts
 * a background worker that repeatedly retries records stored as WriteFailed while the internet
 * check passes. A retry that returns card data rewrites the record as Written with rendered
 * images, and a rejection or failed call marks it RejectedInvalidCsn. Other result codes leave it
 * pending for the next pass. Both callbacks are invoked without a null check, so they must be set
 * before reads or retries reach them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using App.Views;
using OBMETRO.SmartcardSDK.Models;
using OBMETRO.SmartcardSDK.Public;
using OBMETRO.SmartcardSDK.Public.Models;
using OBMETRO.SmartCard.Communication.API;
using CalleTec.Model;
using CalleTec.Services;
using CalleTec.Services.Utils;
using CommonServiceLocator;

public sealed partial class CardScanManager
{
    /// <summary>
    /// Receives a MessageOptions for each user-facing read outcome, with this manager as sender; it
    /// is called through GetMessageHandler with no null check.
    /// </summary>
    private RecordEventHandler messageHandler;
    private SimpleNotifier scanNotifier;
    /// <summary>
    /// Invoked after each record create or update, and after a retry pass that lowered the pending
    /// count.
    /// </summary>
    private ResetNotifier refreshNotifier;
    private readonly CalleTec.Services.ICardScanService cardScanService;

    private BackgroundWorker retryPendingThread;
    /// <summary>
    /// RetryPendingLoop tests this only between passes, so a running pass and the sleep after it
    /// finish before the loop ends.
    /// </summary>
    private bool retryPendingThreadAbortFlag = false;
    /// <summary>
    /// Set when the time drift warning is chosen for an expired QR code; this file's code does not
    /// clear it, so later expired codes get the invalid CSN message instead.
    /// </summary>
    private bool dalradexWarningShowing = false;
    /// <summary>
    /// Serializes retry passes, so two passes never process the same pending records at once.
    /// </summary>
    private object retryPendingThreadLock = new object();

    public CardScanManager()
    {
        // The service is resolved before the worker starts, because the first retry pass uses it
        // straight away.
        this.cardScanService =
            ServiceLocator.Current.GetInstance<CalleTec.Services.ICardScanService>();
        this.StartRetryPendingThread();
    }

    public RecordEventHandler GetMessageHandler()
    {
        return this.messageHandler;
    }

    public void SetMessageHandler(RecordEventHandler value)
    {
        this.messageHandler = value;
    }

    public SimpleNotifier GetScanNotifier()
    {
        return this.scanNotifier;
    }

    public void SetScanNotifier(SimpleNotifier value)
    {
        this.scanNotifier = value;
    }

    public ResetNotifier GetRefreshNotifier()
    {
        return this.refreshNotifier;
    }

    public void SetRefreshNotifier(ResetNotifier value)
    {
        this.refreshNotifier = value;
    }

    private void StartRetryPendingThread()
    {
        // The flag is reset before the worker starts so the new loop runs.
        this.retryPendingThreadAbortFlag = false;
        this.retryPendingThread = new BackgroundWorker();
        this.retryPendingThread.DoWork += this.RetryPendingLoop;
        this.retryPendingThread.RunWorkerAsync();
    }

    /// <summary>
    /// Runs a pass, then blocks the worker thread for the configured interval; for example, a
    /// frequency of 30 gives Thread.Sleep(30000), 30 seconds between passes.
    /// </summary>
    public void RetryPendingLoop(object sender, DoWorkEventArgs e)
    {
        while (!this.retryPendingThreadAbortFlag)
        {
            this.RetryPendingScans();
            Thread.Sleep(ConfigSettings.RetryPendingFrequencyInSec*1000);
        }
    }

    private void RetryPendingScans()
    {
        lock (this.retryPendingThreadLock)
        {
            // A lock body cannot contain await, so Wait blocks until the async pass completes and
            // the lock covers the whole pass; ProcessPendingAsync catches its own exceptions, so
            // this call does not rethrow them.
            this.ProcessPendingAsync().Wait();
        }
    }

    public void PurgeOldScans()
    {
        // The SwipeRetention setting is cast straight to RetentionOption.Period, so it must hold a
        // value of that enum.
        this.cardScanService.PurgeByAge((RetentionOption.Period)ConfigSettings.SwipeRetention);
    }

    /// <summary>
    /// Returns null when the client call fails, when a code has no case here, and for OFFLINE,
    /// BiometricRejectionNotConfiguredForNoMobile or CardHasNotBeenBiometrified results that carry
    /// no member info; the reader name comes from configuration.
    /// </summary>
    public async Task<CalleTec.Model.BRARIVELAppletData> ReadCardByQRCodeAsync(string readerName, string cardDataTag, bool? forceOffline)
    {
        SmartcardClientResult<ReadCardByQRCodeResult> result;

        // offline is true when there is no connection or when offline mode is forced; a null
        // forceOffline counts as not forced. The drift warning below is only offered when offline
        // is false.
        bool offline = !CardDataParser.IsInternetConnected() || ((forceOffline != null) && (forceOffline.Value));
        // The QR text goes in QRCodeString while DataTag is always the fixed string SMARTCARD.
        ReadCardByQRCodeParams readParams = new ReadCardByQRCodeParams()
        {
            QRCodeString = cardDataTag,
            ForceOfflineMode = offline,
            CardReadInfo = new CardReadInfo()
            {
                ReaderName = ConfigSettings.ReaderName,
                DataTag = "SMARTCARD"
            }
        };

        Logger.WriteLog("Calling ReadCardByQRCode:  " + readParams.QRCodeString);
        result = await SmartcardClient.ReadCardByQRCode(readParams);

        BRARIVELAppletData outputRec = null;

        if (result.Success)
        {
            if (result.Result.CardData != null)
            {
                // Card data means the read completed, so the record is stored as Written, already
                // viewed, with no sync attempt pending.
                outputRec = this.CreateFromCardData(result.Result.CardData, cardDataTag, DateTime.UtcNow, false, false, null);
            }
            else
            {
                switch (result.Result.ResultCode)
                {
                    case enumQRCodeResult.QRCODE_EXPIRED:
                        // The drift is in milliseconds and the threshold in seconds; the 1000L
                        // factor makes the product long. With a threshold of 5 seconds, a drift of
                        // 6000 ms is over 5000 and raises the warning.
                        bool vircadaTimeWarning = ConfigSettings.DalradexTimeDriftMS >
                           ConfigSettings.DalradexTimeDriftThresholdSeconds * 1000L;

                        string message;
                        // The warning needs all three conditions: online, not yet shown, and drift
                        // over the threshold. Both branches store the record as RejectedInvalidCsn
                        // and differ only in the message text.
                        if (!offline && !dalradexWarningShowing && vircadaTimeWarning)
                        {
                            dalradexWarningShowing = true;
                            message = MessageKeys.InvalidDateFormat();
                        }
                        else
                        {
                            message = MessageKeys.InvalidCsn();
                        }
                        outputRec = this.CreateFromQRCodeMember(
                            result.Result.QRCodeMemberInfo, cardDataTag,
                            CardScanStatus.RejectedInvalidCsn, DateTime.UtcNow, false, null);
                        this.GetMessageHandler().Invoke(this,
                            new MessageOptions(message, MessageKeys.CardRejectedTitle(), true, true, null, null, NotificationTypes.NotificationLevel.Info));
                        break;
                    // The record keeps the server's rejection text, while the user sees the member
                    // blocked message.
                    case enumQRCodeResult.SERVER_REJECTED:
                        outputRec = this.CreateFromQRCodeMember(
                            result.Result.QRCodeMemberInfo, cardDataTag,
                            CardScanStatus.RejectedInvalidCsn, DateTime.UtcNow, false, result.Result.RejectedMessage);
                        this.GetMessageHandler().Invoke(this,
                            new MessageOptions(MessageKeys.MemberBlocked, MessageKeys.CardRejectedTitle(), true, true, null, null, NotificationTypes.NotificationLevel.Info));
                        break;
                    // Stored as WriteFailed with offlineRead true, so a later retry pass sends the
                    // QR text again; without member info nothing is stored and null is returned.
                    case enumQRCodeResult.OFFLINE:
                    case enumQRCodeResult.BiometricRejectionNotConfiguredForNoMobile:
                        if (result.Result.QRCodeMemberInfo != null)
                        {
                            outputRec = this.CreateFromQRCodeMember(
                                result.Result.QRCodeMemberInfo, cardDataTag,
                                CardScanStatus.WriteFailed, DateTime.UtcNow, true, result.Result.RejectedMessage);
                            this.GetMessageHandler().Invoke(this,
                                new MessageOptions(MessageKeys.SendBrarivelData(), MessageKeys.SendBrarivelDataTitle(), true, true, null, null, NotificationTypes.NotificationLevel.Info));
                        }
                        else
                        {
                            this.GetMessageHandler().Invoke(this,
                                new MessageOptions(MessageKeys.UnableToDetermineBrarivelData(), MessageKeys.UnableToDetermineBrarivelDataTitle(), true, true, null, null, NotificationTypes.NotificationLevel.Info));
                        }

                        break;
                    // Also stored as WriteFailed for a later retry, with the same message as the
                    // offline case.
                    case enumQRCodeResult.RETRY_LATER:
                        outputRec = this.CreateFromQRCodeMember(
                            result.Result.QRCodeMemberInfo, cardDataTag,
                            CardScanStatus.WriteFailed, DateTime.UtcNow, true, result.Result.RejectedMessage);
                        this.GetMessageHandler().Invoke(this,
                            new MessageOptions(MessageKeys.SendBrarivelData(), MessageKeys.SendBrarivelDataTitle(), true, true, null, null, NotificationTypes.NotificationLevel.Info));
                        break;
                    case enumQRCodeResult.CardHasNotBeenBiometrified:
                        if (result.Result.QRCodeMemberInfo != null)
                        {
                            outputRec = this.CreateFromQRCodeMember(
                                result.Result.QRCodeMemberInfo, cardDataTag,
                                CardScanStatus.WriteFailed, DateTime.UtcNow, true, result.Result.RejectedMessage);
                            this.GetMessageHandler().Invoke(this,
                                new MessageOptions(MessageKeys.SendBrarivelData(), MessageKeys.SendBrarivelDataTitle(), true, true, null, null, NotificationTypes.NotificationLevel.Info));
                        }
                        else
                        {
                            this.GetMessageHandler().Invoke(this,
                                new MessageOptions(MessageKeys.CardNotBiometrified(), MessageKeys.CardNotBiometrifiedTitle(), true, true, null, null, NotificationTypes.NotificationLevel.Info));
                        }

                        break;
                    // Other codes store nothing, show nothing and return null.
                    default:
                        break;
                }
            }
        }
        else
        {
            // A failed client call stores no record and only shows the unknown error message.
            this.GetMessageHandler().Invoke(this,
                new MessageOptions(MessageKeys.UnknownErrorReadingCard(), MessageKeys.UnknownErrorReadingCardTitle(), true, true, null, null, NotificationTypes.NotificationLevel.Info));
            outputRec = null;
        }

        return outputRec;
    }

    /// <summary>
    /// Builds a Written record; CardReadType is BackdoorQr when a QR code is given and Smartcard
    /// when qrCode is null. Images are rendered and the record stored only when persistence is
    /// enabled, but the refresh callback runs either way.
    /// </summary>
    public BRARIVELAppletData CreateFromCardData(CardData result, string qrCode, DateTime swipeDate,
      bool syncAttempted, bool offlineRead, ReceiveCardDataEventArgs readEvent)
    {
        var outputRec = CardDataParser.CreateAppletData(result, qrCode, CardScanStatus.Written);
        outputRec.SwipeDateTime = swipeDate;
        outputRec.SyncAttempted = syncAttempted;
        outputRec.OfflineRead = offlineRead;
        outputRec.Viewed = true;
        outputRec.CardReadType = qrCode != null ? CardReadType.BackdoorQr : CardReadType.Smartcard;
        if (readEvent != null)
        {
            outputRec.SerialNumber = readEvent.SerialNumber;
        }

        if (ConfigSettings.PersistenceEnabled)
        {
            RenderCardImages(result, outputRec);
            this.cardScanService.Create(outputRec);
        }

        this.GetRefreshNotifier().Invoke();
        return outputRec;
    }

    /// <summary>
    /// Builds a record from member info alone, marked unviewed with no sync attempted; unlike the
    /// card data path, no images are rendered.
    /// </summary>
    public BRARIVELAppletData CreateFromQRCodeMember(QRCodeMemberInfo result,
      string qrCode, CardScanStatus status,
      DateTime swipeDate, bool offlineRead, string rejectedMessage)
    {
        
        var outputRec = CardDataParser.CreateQrAppletData(result, qrCode, status);
        outputRec.SwipeDateTime = swipeDate;
        outputRec.SyncAttempted = false;
        outputRec.OfflineRead = offlineRead;
        outputRec.Viewed = false;
        outputRec.RejectedMessage = rejectedMessage;
        outputRec.CardReadType = CardReadType.BackdoorQr;
        if (ConfigSettings.PersistenceEnabled)
        {
            this.cardScanService.Create(outputRec);
        }
        this.GetRefreshNotifier().Invoke();
        return outputRec;
    }


    /// <summary>
    /// For Written, rebuilds the whole record under the same id from fresh card data, so cardData
    /// must not be null there, and renders and updates it only when persistence is on. Any other
    /// status changes only status and message, and that call runs even with persistence off.
    /// </summary>
    private void updateCardScanRecord(Guid id, CardReadType cardReadType, CardData cardData, string qrCode, CardScanStatus status, string rejectedMessage, DateTime swipeDate, DateTime? updatedSwipeDate, bool syncAttempted, bool offlineRead)
    {
        if (status == CardScanStatus.Written)
        {
            var outputRec = CardDataParser.CreateAppletData(cardData, qrCode, status);
            outputRec.Id = id;
            outputRec.CardScanStatus = status;
            outputRec.RejectedMessage = rejectedMessage;
            outputRec.SwipeDateTime = swipeDate;
            outputRec.OfflineUpdatedSwipeDateTime = updatedSwipeDate;
            outputRec.SyncAttempted = syncAttempted;
            outputRec.OfflineRead = offlineRead;
            outputRec.CardReadType = cardReadType;
            outputRec.Viewed = false;

            if (ConfigSettings.PersistenceEnabled)
            {
                RenderCardImages(cardData, outputRec);
                this.cardScanService.Update(outputRec);
            }

        }
        else
        {
            this.cardScanService.UpdateCardScanStatus(id, status, rejectedMessage);
        }

        this.GetRefreshNotifier().Invoke();
        return;
    }

    public void MarkCardScanViewed(Guid id)
    {
        this.cardScanService.MarkCardScanAsViewed(id);
    }

    /// <summary>
    /// The render event handler is created on first use and cached in
    /// RenderEventHolder.RenderEvents, so later renders reuse it. cardData.Scheme must not be null.
    /// </summary>
    public static void RenderCardImages(CardData cardData, BRARIVELAppletData outputRec)
    {
        var renderResult = SmartcardClient.RenderCard(
            new RenderCardParams()
            {
                RenderCardDataMap = outputRec.RenderData,
                SchemeId = cardData.Scheme.Identifier
            },
            RenderEventHolder.RenderEvents ?? (RenderEventHolder.RenderEvents = new SmartcardClient.TaskEvents(RenderEventHolder.Instance.HandleRenderEvent)));

        if (renderResult.Success)
        {
            outputRec.FrontCardRenderBytes = renderResult.Result.CardFront;
            outputRec.BackCardRenderBytes = renderResult.Result.CardBack;
            // Only the front image gets a thumbnail, scaled to 100 by 65 and saved as JPEG; the
            // back bytes are stored unchanged.
            if (renderResult.Result.CardFront != null)
            {
                Logger.WriteLog(ResourceLookup.GetString(-1382252345));
                using (var frontStream = new MemoryStream(renderResult.Result.CardFront))
                {
                    using (Image front = Image.FromStream(frontStream))
                    using (Image thumbnail = front.GetThumbnailImage(100, 65, null, IntPtr.Zero))
                    using (var thumbnailStream = new MemoryStream())
                    {
                        thumbnail.Save(thumbnailStream, ImageFormat.Jpeg);
                        outputRec.ThumbnailBytes = thumbnailStream.ToArray();
                    }
                }

                // The null-conditional lengths log nothing for a missing array instead of
                // throwing.
                Logger.WriteLog(string.Format(ResourceLookup.GetString(-1382250723),
                    outputRec.FrontCardRenderBytes?.Length, outputRec.ThumbnailBytes?.Length));
                return;
            }

            // With no front image, the log records which sides came back; the record keeps
            // whatever bytes were returned.
            Logger.WriteLog(string.Format(ResourceLookup.GetString(-1382250654), renderResult.Result.CardFront != null));
            Logger.WriteLog(string.Format(ResourceLookup.GetString(-1382250687), renderResult.Result.CardBack != null));
            return;
        }

        // On a render failure the record keeps no image bytes, and callers still store it.
        Logger.WriteLog(string.Format(ResourceLookup.GetString(-1382250577), MessageKeys.RenderCardFailed(), renderResult.Error));
    }

    public async Task ProcessPendingAsync()
    {
        try
        {
            // With no connection the pass does nothing, and pending records wait for the next
            // interval.
            if (CardDataParser.IsInternetConnected())
            {
                var pendingCards = this.cardScanService.GetAllByStatus<BRARIVELAppletDataLite>(CardScanStatus.WriteFailed);
                if (pendingCards != null && pendingCards.Count > 0)
                {
                    foreach (var pendingCard in pendingCards)
                    {
                        // Cards are retried one at a time, each awaited before the next is sent.
                        await RetryPendingScanAsync(pendingCard);
                    }

                    // The pending list is queried again after the retries. For example, 5 pending
                    // before, with 2 written and 1 rejected, leaves 2, and since 2 is less than 5
                    // the refresh runs.
                    var newPendingCount = this.cardScanService.GetAllByStatus<BRARIVELAppletDataLite>(CardScanStatus.WriteFailed).Count;
                    if (newPendingCount < pendingCards.Count)
                    {
                        this.GetRefreshNotifier().Invoke();
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // A failing pass is logged and the scans stay pending for the next pass.
            Logger.LogException(ex);
        }
    }

    /// <summary>
    /// The stored swipe time is sent with the read, so the result is tied to when the card was
    /// scanned. The time captured before the call becomes OfflineUpdatedSwipeDateTime on a Written
    /// update.
    /// </summary>
    public async Task RetryPendingScanAsync(BRARIVELAppletDataLite pendingCard)
    {
        DateTime syncStartDateTime = DateTime.UtcNow;
        var result = await SmartcardClient.ReadCardByQRCode(
            new ReadCardByQRCodeParams()
            {
                QRCodeString = pendingCard.QRText,
                ForceOfflineMode = false,
                CardReadInfo = new CardReadInfo()
                {
                    SwipeDateTime = pendingCard.SwipeDateTimeUTC,
                    ReaderName = ConfigSettings.ReaderName,
                    DataTag = "SMARTCARD"
                }
            }); 

        if (result.Success)
        {
            if (result.Result.CardData != null)
            {
                this.updateCardScanRecord(pendingCard.Id, pendingCard.CardReadType,
                    result.Result.CardData, pendingCard.QRText,
                    CardScanStatus.Written, null, pendingCard.SwipeDateTimeUTC, syncStartDateTime, false, false);
            }

            else
            {
                if (result.Result != null)
                {
                    switch (result.Result.ResultCode)
                    {
                        case enumQRCodeResult.SERVER_REJECTED: // These need to be rejected
                        case enumQRCodeResult.QRCODE_EXPIRED:
                            // Expired and server-rejected codes end the retries by marking the
                            // record RejectedInvalidCsn with the server's message.
                            this.updateCardScanRecord(pendingCard.Id, pendingCard.CardReadType,
                                null, pendingCard.QRText,
                                CardScanStatus.RejectedInvalidCsn, result.Result.RejectedMessage,
                                pendingCard.SwipeDateTimeUTC, null, false, false);
                            break;
                        // These codes and any others leave the record WriteFailed, so the next
                        // pass tries it again.
                        case enumQRCodeResult.BiometricRejectionNotConfiguredForNoMobile:
                        case enumQRCodeResult.RETRY_LATER:
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        else
        {
            // A failed call also ends retries for this record; the error type name is stored as
            // its rejection message.
            this.updateCardScanRecord(pendingCard.Id, pendingCard.CardReadType,
                null, pendingCard.QRText,
                CardScanStatus.RejectedInvalidCsn, result.Error.ErrorType.ToString(),
                pendingCard.SwipeDateTimeUTC, null, false, false);
        }
    }

    private sealed partial class RenderEventHolder
    {
        /// <summary>
        /// Static, so every manager instance shares the one cached handler.
        /// </summary>
        public static SmartcardClient.TaskEvents RenderEvents;
        public static readonly RenderEventHolder Instance = new RenderEventHolder();
    }
}
