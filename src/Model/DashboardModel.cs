/*
 * Turns the service's recorded connectivity test results into report rows, and starts new tests
 * through the shared service client.
 */
using System.Collections.Generic;
using System.Linq;
using Torritix.Services.PHome.Web.Controllers;
using Torritix.Services.PHome.Web.Model.PluginService;

namespace Torritix.Services.PHome.Web.Model
{
    public class DashboardModel
    {
        /// <summary>
        /// The recorded connectivity test results as report rows, newest first.
        /// </summary>
        public List<NetworkValidatationTest> GetNetworkValidationTestReport()
        {
            // Sorts newest first: runs at 09:00 and 10:00 give the 10:00 row first. Passed rows
            // get an empty description and "Success"; failed rows get the localized text for
            // ErrorCode and "Failed". An empty report gives an empty list.
            return LocalizationModel.Service.GetTestReport()
                .OrderByDescending(r => r.TestRunDateTime)
                .Select(r => new NetworkValidatationTest
                {
                    ConnectivityTestName = r.TestType.ToString(),
                    Description = r.Passed ? string.Empty : UIHelper.GetLocalizedNetworkErrorDetails(r.ErrorCode),
                    Status = r.Passed ? "Success" : "Failed",
                    TestRunDateTime = r.TestRunDateTime.ToString("yyyy-MM-dd HH:mm:ss")
                }).ToList();
        }

        public OperationStatus ExecuteNetworkValidationTest(List<NetworkValidationType> tests)
        {
            // A null list throws NullReferenceException at ToArray, before the service is called.
            return LocalizationModel.Service.ExecuteNetworkValidationTest(tests.ToArray());
        }

        public IEnumerable<ConnectivityTestResult> GetRestException()
        {
            return LocalizationModel.Service.GetRestException();
        }
    }
}
