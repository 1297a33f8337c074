/*
 * Holds three dashboard counts: rejected, pending and newly successful. As a struct it is copied
 * on assignment, so changing a copy leaves the original's counts as they were.
 */
namespace CalleTec.Model
{
    public struct DashboardStats
    {
        public int NoOfRejected
        {
            get { return rejected; }
            set { rejected = value; }
        }

        public int NoOfPending
        {
            get { return pending; }
            set { pending = value; }
        }

        public int NoOfNewSuccessful
        {
            get { return successful; }
            set { successful = value; }
        }

        #region Backing Fields

        private int rejected;
        private int pending;
        private int successful;
        #endregion
    }
}
