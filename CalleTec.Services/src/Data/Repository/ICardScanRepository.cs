using System;
using System.Collections.Generic;
using CalleTec.Model;

namespace CalleTec.Data.Repository
{
    /// <summary>
    /// Access to the stored card scans. Changes are written by Save.
    /// </summary>
    public interface ICardScanRepository
    {
        void Add(BRARIVELAppletData cardScan);

        /// <summary>
        /// Copies the stored fields of cardScan onto the stored scan with the same Id.
        /// </summary>
        void Update(BRARIVELAppletData cardScan);

        /// <summary>
        /// Null when no scan has that id.
        /// </summary>
        BRARIVELAppletData GetById(Guid id);

        /// <summary>
        /// The scans with the given status, read into T by column name.
        /// </summary>
        List<T> GetAllByStatus<T>(CardScanStatus status);

        void RemoveSwipedBefore(DateTime swipeDateTimeUtc);

        void Save();
    }
}
