/*
 * Plain data holder for a status string and a reporting opt-in flag.
 */
namespace Torritix.Services.PHome.Web.Classes
{
    public class PreferenceResult
    {
        public string Status { get; set; }
        public bool ReportingOptInResult { get; set; }
        public PreferenceResult()
        {
        }
    }
}
