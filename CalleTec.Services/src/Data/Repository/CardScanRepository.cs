using System;
using System.Collections.Generic;
using System.Linq;
using CalleTec.Model;

namespace CalleTec.Data.Repository
{
    /// <summary>
    /// Card scans kept through the BRARIVELContext.
    /// </summary>
    public class CardScanRepository : ICardScanRepository
    {
        private readonly BRARIVELContext context;

        public CardScanRepository(BRARIVELContext context)
        {
            this.context = context;
        }

        public void Add(BRARIVELAppletData cardScan)
        {
            context.CardScans.Add(cardScan);
        }

        public void Update(BRARIVELAppletData cardScan)
        {
            var stored = context.CardScans.Find(cardScan.Id);
            if (stored != null)
            {
                context.Entry(stored).CurrentValues.SetValues(cardScan);
            }
        }

        public BRARIVELAppletData GetById(Guid id)
        {
            return context.CardScans.Find(id);
        }

        public List<T> GetAllByStatus<T>(CardScanStatus status)
        {
            // Columns map to T's properties by name, so any type naming a subset of the columns
            // (e.g. BRARIVELAppletDataLite) can be read. The status goes in as a parameter.
            return context.Database.SqlQuery<T>(
                "SELECT * FROM dbo.CardScans WHERE CardScanStatus = {0}", (int)status).ToList();
        }

        public void RemoveSwipedBefore(DateTime swipeDateTimeUtc)
        {
            context.CardScans.RemoveRange(context.CardScans.Where(s => s.SwipeDateTime < swipeDateTimeUtc));
        }

        public void Save()
        {
            context.SaveChanges();
        }
    }
}
