/*
 * News item to publish for a named scheme: title, message text and a URL.
 */
namespace OBMETRO.HCE.ManagementService.Public.API
{
    public class PublishNewsRequest
    {
        public string schemeName { get; set; }
        public string title { get; set; }
        public string message { get; set; }
        public string url { get; set; }
    }
}
