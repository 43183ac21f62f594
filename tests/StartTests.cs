/*
 * Runs the web site end to end through a shared SiteFixture, sending requests as named users and
 * checking status codes, redirect targets, headers and page text. Two tests take the backing
 * service out of its normal state, either stopped or restarted with extra arguments, and restore
 * it in a finally block so later tests in the collection find it running. The logging test
 * snapshots the Elmah folder first, so it examines only the file that the failing request wrote.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

namespace Torritix.Services.PHome.Web.Tests
{
    /// <summary>
    /// xUnit does not run tests of one collection in parallel, so stopping or restarting the
    /// service here cannot disturb another test that is mid-request.
    /// </summary>
    [Collection("Site")]
    public class StartTests
    {
        private readonly SiteFixture site;

        public StartTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void AdminReachesTheDefaultRoute()
        {
            Assert.Contains("<h1>Cases</h1>", site.Text("admin", "/"));
        }

        [Fact]
        public void WithTheServiceDownPagesRedirectToServiceNotFoundAndTheErrorIsLogged()
        {
            string elmah = Path.Combine(SiteFixture.Root, ".run", "logs", "Elmah");
            // A missing folder counts as empty, so the Except below still works when the first
            // error creates the folder.
            string[] before = Directory.Exists(elmah) ? Directory.GetFiles(elmah) : new string[0];
            site.StopService();
            try
            {
                HttpResponseMessage response = site.Get("admin", "/Device/Devices");

                Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
                Assert.Equal("/Error/Error?errorType=EndpointNotFoundException", response.Headers.Location.OriginalString);
                Assert.Contains(Localization.UI.Error.SERVICE_NOT_FOUND, site.Text("admin", response.Headers.Location.OriginalString));
                // Single demands exactly one new log file, so the test fails if the request logs
                // nothing or logs more than once.
                string logged = Directory.GetFiles(elmah).Except(before).Single();
                Assert.Contains("EndpointNotFoundException", File.ReadAllText(logged));
            }
            finally
            {
                site.StartService();
            }
            // Runs after the finally block, showing that the site stops redirecting once the
            // service is back.
            Assert.Null(site.Get("admin", "/Device/Devices").Headers.Location);
        }

        [Fact]
        public void AnActionsFaultRedirectsToTheErrorPageOfItsType()
        {
            // The service is restarted with a different ConsoleInstalled value for this test and
            // is restarted again in the finally block.
            site.RestartService("<ConsoleInstalled>true</ConsoleInstalled>", "<ConsoleInstalled>false</ConsoleInstalled>");
            try
            {
                HttpResponseMessage response = site.Get("admin", "/Device/GetAllDeviceDetails?skip=0&take=10&page=1&pageSize=10");

                Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
                Assert.Equal("/Error/Error?errorType=InvalidOMEInstallation", response.Headers.Location.OriginalString);
                Assert.Contains(Localization.UI.Error.ERROR_MESSAGE, site.Text("admin", response.Headers.Location.OriginalString));
            }
            finally
            {
                site.RestartService();
            }
        }

        [Fact]
        public void PlainHttpIsRefused()
        {
            // Sends the request through SiteFixture.Http instead of the default Get; the refusal
            // shows up as a redirect to 403.htm, not as a 403 status.
            HttpResponseMessage response = site.Send("admin", HttpMethod.Get, "/Case/AllCases", null, SiteFixture.Http);

            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.EndsWith("403.htm", response.Headers.Location.OriginalString);
        }

        [Fact]
        public void NoResponseCarriesAnETag()
        {
            Assert.Null(site.Get("admin", "/403.htm").Headers.ETag);
            Assert.Null(site.Get("admin", "/Case/AllCases").Headers.ETag);
        }

        [Fact]
        public void SignInIsRequiredAndUnknownUsersAreRefused()
        {
            // A null user sends no credentials, and the answer must be a 401 with a single Basic
            // challenge.
            HttpResponseMessage anonymous = site.Get(null, "/Case/AllCases");
            Assert.Equal(HttpStatusCode.Unauthorized, anonymous.StatusCode);
            Assert.Equal("Basic", anonymous.Headers.WwwAuthenticate.Single().Scheme);

            Assert.Equal(HttpStatusCode.Unauthorized, site.Get("nobody", "/Case/AllCases").StatusCode);
        }
    }
}
