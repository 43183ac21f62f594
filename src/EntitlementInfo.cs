/*
 * Pairs a display name with a tooltip text for one entitlement type.
 */
namespace Torritix.Services.PHome.Web
{
    public class EntitlementInfo
    {
        public string EntitlementName { get; set; }
        public string EntitlementTooltip { get; set; }
    }
}
