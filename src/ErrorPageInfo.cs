/*
 * Page info that also carries a message to show the user.
 */
using Torritix.Services.PHome.Web.Model.PluginService;

namespace Torritix.Services.PHome.Web
{
    public class ErrorPageInfo : PageInfo
    {
        public string UserMessage { get; set; }
    }
}
