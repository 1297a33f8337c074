using System;
using System.Collections.Generic;
using CalleTec.Model;

namespace CalleTec.Services
{
    /// <summary>
    /// The scan history: stores scans, updates their state and purges old ones.
    /// </summary>
    public interface ICardScanService
    {
        /// <summary>
        /// Stores a new scan, giving it an Id first when it has none.
        /// </summary>
        void Create(BRARIVELAppletData cardScan);

        /// <summary>
        /// Replaces the stored fields of the scan with the same Id.
        /// </summary>
        void Update(BRARIVELAppletData cardScan);

        void UpdateCardScanStatus(Guid id, CardScanStatus status, string rejectedMessage);

        void MarkCardScanAsViewed(Guid id);

        /// <summary>
        /// Deletes the scans older than the period keeps; Never and UNLIMITED keep everything and
        /// OnStartup keeps nothing.
        /// </summary>
        void PurgeByAge(RetentionOption.Period period);

        List<T> GetAllByStatus<T>(CardScanStatus status);
    }
}
