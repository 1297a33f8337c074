/*
 * Pairs a display Description with a Period value, as one choice in a list of retention options.
 * Period is nested, so outside code names it RetentionOption.Period.
 */
namespace CalleTec.Model
{
    public class RetentionOption
    {
        #region Enumerations

        /// <summary>
        /// Mixes spans such as THIRTYDAYS with schedules such as Weekly and OnStartup.
        /// </summary>
        public enum Period
        {
            THIRTYDAYS,
            THREEMONTHS,
            SIXMONTHS,
            YEAR,
            UNLIMITED,
            Never,
            Weekly,
            Monthly,
            OnStartup,
            Daily
        }
        #endregion

        #region Properties

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public Period RetentionPeriod
        {
            get { return retentionPeriod; }
            set { retentionPeriod = value; }
        }

        #endregion

        #region Backing Fields
        private string description;
        private Period retentionPeriod;

        #endregion
    }
}
