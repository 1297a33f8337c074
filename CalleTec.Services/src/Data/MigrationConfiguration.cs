using System.Data.Entity.Migrations;

namespace CalleTec.Data
{
    /// <summary>
    /// Automatic migrations, so MigrateDatabaseToLatestVersion creates the database and brings its
    /// schema up to the model on first use, without migration classes.
    /// </summary>
    public sealed class MigrationConfiguration : DbMigrationsConfiguration<BRARIVELContext>
    {
        public MigrationConfiguration()
        {
            AutomaticMigrationsEnabled = true;
        }
    }
}
