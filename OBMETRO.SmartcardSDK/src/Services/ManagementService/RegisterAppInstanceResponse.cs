/*
 * Holds the app instance identifier returned after registration, kept as a plain string.
 */
namespace OBMETRO.SmartcardSDK.Services.ManagementService
{
    internal class RegisterAppInstanceResponse
    {
        private string appInstanceIdentifier;

        public string AppInstanceIdentifier {
            get { return this.appInstanceIdentifier; }
            set { this.appInstanceIdentifier = value; }
        }

    }
}
