/*
 * Describes one third-party applet with a Guid id, a name and free-text details; plain properties
 * with no checks, so values may stay null or Guid.Empty.
 */
using System;

namespace CalleTec.Model
{
    public class ThirdPartyAppletData
    {
        public Guid Id
        {
            get { return id; }
            set { id = value; }
        }

        public string AppletName
        {
            get { return appletName; }
            set { appletName = value; }
        }

        public string Details
        {
            get { return details; }
            set { details = value; }
        }


        #region Backing Fields
        private Guid id;
        private string appletName;
        private string details;
        #endregion
    }
}
