/*
 * Page info for device lists that adds a filtering flag and a page size kept as text, defaulting
 * to "50".
 */
using Torritix.Services.PHome.Web.Model.PluginService;

namespace Torritix.Services.PHome.Web
{
    public class DevicePageInfo : PageInfo
    {
        public string RecordsPerPage { get; set; }
        public bool IsFiltering { get; set; }
        public DevicePageInfo()
        {
            this.RecordsPerPage = (50).ToString();
        }
    }
}
