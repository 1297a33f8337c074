/*
 * Holds the details of one app as sent back by the management service, including support contacts
 * and two version strings. Every property is a plain get/set over a private field, so values come
 * out exactly as they were set, null included, with no parsing or checks.
 */
namespace OBMETRO.SmartcardSDK.Services.ManagementService
{
    internal class AppsResponse
    {
        private string identifier;
        private string name;
        private string supportTelephoneNumber;
        private string websiteUrl;
        /// <summary>
        /// Both version values stay raw strings here, so any comparison between the desired and
        /// required version has to be done by whoever reads them.
        /// </summary>
        private string desiredVersion;
        private string requiredVersion;

        public string Identifier {
            get { return this.identifier; }
            set { this.identifier = value; }
        }
        
        public string Name {
            get { return this.name; }
            set { this.name = value; }
        }
        
        public string SupportTelephoneNumber {
            get { return this.supportTelephoneNumber; }
            set { this.supportTelephoneNumber = value; }
        }
        
        public string WebsiteUrl {
            get { return this.websiteUrl; }
            set { this.websiteUrl = value; }
        }
        
        public string DesiredVersion {
            get { return this.desiredVersion; }
            set { this.desiredVersion = value; }
        }
        
        public string RequiredVersion {
            get { return this.requiredVersion; }
            set { this.requiredVersion = value; }
        }

    }
}
