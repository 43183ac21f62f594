/*
 * Base view data naming the current UI page and its section headings. A case-list variant adds
 * count totals, a page size and a filtering flag.
 */
using Torritix.Services.PHome.Web.Model.PluginService;

namespace Torritix.Services.PHome.Web
{
    public class PageInfo
    {
        public UIPages UIPage { get; set; }
        public string MainSectionName { get; set; }
        public string SubSectionName { get; set; }

        /// <summary>
        /// Defaults to the dashboard page with empty section names, so an unset section name is
        /// empty rather than null.
        /// </summary>
        public PageInfo()
        {
            this.UIPage = UIPages.Dashboard;
            this.MainSectionName = string.Empty;
            this.SubSectionName = string.Empty;
        }
    }

    public class CasePageInfo : PageInfo
    {
        public string TotalSubmittedCase { get; set; }
        public string TotalOpenCases { get; set; }
        public string TotalInProgessCases { get; set; }
        public string RecordsPerPage { get; set; }
        public bool IsFiltering { get; set; }
        public CasePageInfo()
        {
            this.TotalInProgessCases = string.Empty;
            this.TotalOpenCases = string.Empty;
            this.TotalSubmittedCase = string.Empty;
            // The page size is stored as text and defaults to "50", the same as in DevicePageInfo.
            this.RecordsPerPage = (50).ToString();
        }
    }
}
