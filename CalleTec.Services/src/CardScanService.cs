/*
 * Turns scan-history operations into repository calls, each followed by its own Save, so every
 * public method commits before returning. New scans get their Guid key here because the store does
 * not generate one. Status and viewed updates load the row by id and do nothing when none exists.
 * Purging maps a retention period to a UTC cutoff and deletes scans swiped before it.
 */
using System;
using System.Collections.Generic;
using CalleTec.Data.Repository;
using CalleTec.Model;

namespace CalleTec.Services
{
    /// <summary>
    /// The scan history over the card scan repository. Each call saves its own changes.
    /// </summary>
    public class CardScanService : ICardScanService
    {
        private readonly ICardScanRepository cardScanRepository;

        public CardScanService(ICardScanRepository cardScanRepository)
        {
            this.cardScanRepository = cardScanRepository;
        }

        public void Create(BRARIVELAppletData cardScan)
        {
            // A scan without a key gets a new Guid, while a caller-set Id is kept; either way the
            // caller's object holds the key once Create returns.
            if (cardScan.Id == Guid.Empty)
            {
                cardScan.Id = Guid.NewGuid();
            }

            cardScanRepository.Add(cardScan);
            cardScanRepository.Save();
        }

        public void Update(BRARIVELAppletData cardScan)
        {
            cardScanRepository.Update(cardScan);
            cardScanRepository.Save();
        }

        public void UpdateCardScanStatus(Guid id, CardScanStatus status, string rejectedMessage)
        {
            var cardScan = cardScanRepository.GetById(id);
            if (cardScan == null)
            {
                // An unknown id is ignored rather than reported, and nothing is saved.
                return;
            }

            cardScan.CardScanStatus = status;
            cardScan.RejectedMessage = rejectedMessage;
            cardScanRepository.Save();
        }

        public void MarkCardScanAsViewed(Guid id)
        {
            var cardScan = cardScanRepository.GetById(id);
            if (cardScan == null)
            {
                return;
            }

            cardScan.Viewed = true;
            cardScanRepository.Save();
        }

        public void PurgeByAge(RetentionOption.Period period)
        {
            // Swipe times are stored in UTC.
            DateTime now = DateTime.UtcNow;
            DateTime cutoff;
            switch (period)
            {
                case RetentionOption.Period.OnStartup:
                    // The current time is the cutoff, so every scan swiped before this call is
                    // removed.
                    cutoff = now;
                    break;
                case RetentionOption.Period.Daily:
                    cutoff = now.AddDays(-1);
                    break;
                case RetentionOption.Period.Weekly:
                    cutoff = now.AddDays(-7);
                    break;
                case RetentionOption.Period.THIRTYDAYS:
                    cutoff = now.AddDays(-30);
                    break;
                case RetentionOption.Period.Monthly:
                    // Calendar months differ from THIRTYDAYS: on 31 March, AddMonths(-1) gives the
                    // last day of February, while AddDays(-30) gives 1 March.
                    cutoff = now.AddMonths(-1);
                    break;
                case RetentionOption.Period.THREEMONTHS:
                    cutoff = now.AddMonths(-3);
                    break;
                case RetentionOption.Period.SIXMONTHS:
                    cutoff = now.AddMonths(-6);
                    break;
                case RetentionOption.Period.YEAR:
                    cutoff = now.AddYears(-1);
                    break;
                default:
                    // Never and UNLIMITED keep every scan.
                    return;
            }

            // Only scans strictly earlier than the cutoff are removed; one swiped exactly at it
            // stays.
            cardScanRepository.RemoveSwipedBefore(cutoff);
            cardScanRepository.Save();
        }

        public List<T> GetAllByStatus<T>(CardScanStatus status)
        {
            return cardScanRepository.GetAllByStatus<T>(status);
        }
    }
}
