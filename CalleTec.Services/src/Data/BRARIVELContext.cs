using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using CalleTec.Model;

namespace CalleTec.Data
{
    /// <summary>
    /// The app's database of card scans. The parameterless constructor takes the connection
    /// string named BRARIVELContext from the app config.
    /// </summary>
    public class BRARIVELContext : DbContext
    {
        public BRARIVELContext()
            : base("name=BRARIVELContext")
        {
        }

        /// <summary>
        /// One row per scan, keyed by BRARIVELAppletData.Id.
        /// </summary>
        public DbSet<BRARIVELAppletData> CardScans { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            var cardScans = modelBuilder.Entity<BRARIVELAppletData>();
            cardScans.ToTable("CardScans");
            // The id is given by the service before the insert, so the caller holds it at once.
            cardScans.HasKey(s => s.Id);
            cardScans.Property(s => s.Id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            // Named as BRARIVELAppletDataLite names it, so a row reads back as either type.
            cardScans.Property(s => s.SwipeDateTime).HasColumnName("SwipeDateTimeUTC");
            // Only the scalar fields and images are kept. ID differs from the key Id only by case,
            // which the store cannot tell apart.
            cardScans.Ignore(s => s.ID);
            cardScans.Ignore(s => s.CardQualifications);
            cardScans.Ignore(s => s.Tests);
            cardScans.Ignore(s => s.CustomDataFields);
            cardScans.Ignore(s => s.RenderData);
            cardScans.Ignore(s => s.ThirdPartyAppletsData);
            cardScans.Ignore(s => s.QRInfo);
        }
    }
}
