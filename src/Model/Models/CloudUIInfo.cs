/*
 * Carries the cloud UI settings returned by GetCloudUIInfo and kept by CloudUIModel. Each tab
 * pairs a display name with its URL.
 */
namespace Torritix.Services.PHome.Web.Model.Models
{
    public class CloudUIInfo
    {
        public string ClientId { get; set; }
        public string CompanyName { get; set; }
        public string PrimaryEmailAddress { get; set; }
        public string PrimaryPhoneNumber { get; set; }
        public string CloudApiKey { get; set; }
        public CloudUITab[] CloudUITabs { get; set; }
    }

    public class CloudUITab
    {
        public string TabDisplayName { get; set; }
        public string TabUrl { get; set; }
    }
}
