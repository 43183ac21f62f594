/*
 * Exercises the case, dashboard, device and cloud tab actions over HTTP against the site that
 * SiteFixture shares with the "Site" collection, checking pages, JSON rows and replies whose
 * fields are split by | and #. Roles are tried by calling as "operator" or "admin", and the
 * operator is refused admin-only device and test actions with 401. Some tests change devices and
 * depend on the order of their own requests: a diagnostics job is started and then polled to its
 * end, and a credential is set, refused while a job runs, and reset. The cloud tab test decrypts
 * the token in the iframe address to read the client details inside it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace Torritix.Services.PHome.Web.Tests
{
    /// <summary>
    /// Joining the "Site" collection hands the constructor the single SiteFixture instance, and
    /// xUnit runs the tests of one collection one at a time, which matters because these tests
    /// change the same devices.
    /// </summary>
    [Collection("Site")]
    public class CaseDashboardDeviceCloudTests
    {
        private readonly SiteFixture site;

        public CaseDashboardDeviceCloudTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void EachPageOpens()
        {
            Assert.Contains("<h1>Cases</h1>", site.Text("operator", "/Case/AllCases"));
            Assert.Contains("<h1>Connectivity test report</h1>", site.Text("admin", "/Dashboard/TestReport"));
            Assert.Contains("<td>Default Group</td><td>4</td>", site.Text("admin", "/Device/Devices").Replace("\r", ""));
            // With NodeId 01 the form shows the tag and node joined by a hyphen, ABC1234-01; the
            // next request passes NodeId=undefined and gets the bare tag.
            Assert.Contains("value=\"ABC1234-01\"", site.Text("admin", "/Device/EditCredential?ServiceTag=ABC1234&DeviceName=r740-node1&NodeId=01"));
            Assert.Contains("value=\"XYZ9876\"", site.Text("admin", "/Device/EditCredential?ServiceTag=XYZ9876&DeviceName=win-fs01&NodeId=undefined"));
        }

        [Fact]
        public void CasesShowTagsCutBeforeTheHyphen()
        {
            dynamic cases = site.Json("operator", "/Case/GetAllCaseDetails");

            // The records must come in this order, and their tags carry no hyphen suffix such as
            // -01.
            Assert.Equal(3, cases["total"]);
            Assert.Equal(new[] { "ABC1234", "XYZ9876", "SWT1122" }, ((object[])cases["records"]).Select(c => (string)((dynamic)c)["ServiceTag"]));
        }

        [Fact]
        public void ConnectivityTestIsForAdminsOnly()
        {
            Assert.Equal("Success", site.Text("admin", "/Case/DoConnectivityTest"));
            // The 401 is read from the response through Get, because Text fails the test on any
            // status other than 200.
            Assert.Equal(HttpStatusCode.Unauthorized, site.Get("operator", "/Case/DoConnectivityTest").StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, site.Get("operator", "/Device/GetDeviceDetails?deviceServiceTag=XYZ9876").StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, site.Get("operator", "/Device/EditCredential?ServiceTag=XYZ9876").StatusCode);
        }

        [Fact]
        public void DiagnosticsRunIsFollowedToItsEnd()
        {
            // The start reply is Success, then tag-node, a status code and a message separated by
            // #.
            Assert.Equal("Success|ABC1234-01#SA_100#Troubleshooting started", site.Text("admin", "/Device/ExecuteRunDiagnosticsJob?deviceServiceTag=ABC1234&nodeId=01"));

            var steps = new List<string>();
            // answer starts null so the first poll always runs; polling goes on while the status
            // is SA_100 or DIAGNOSTICS_INSTALL_PROGRESS and stops at the first other status.
            for (string answer = null; answer == null || answer.Contains("#SA_100#") || answer.Contains("#DIAGNOSTICS_INSTALL_PROGRESS#");)
            {
                answer = site.Post("/Device/GetCollectionStatus", "serviceTags", "ABC1234-01");
                steps.Add(answer);
            }

            // The first poll repeats the SA_100 state of the start reply, so three polls are
            // expected, ending at SA_101.
            Assert.Equal(new[] { "Success|ABC1234-01#SA_100#Troubleshooting started", "Success|ABC1234-01#DIAGNOSTICS_INSTALL_PROGRESS#Installing the diagnostics tool", "Success|ABC1234-01#SA_101#SA_101" }, steps);
            // skip=0 with take and pageSize 1 asks for the first device only, which must be
            // ABC1234 with its finished collection.
            dynamic device = ((object[])site.Json("admin", "/Device/GetAllDeviceDetails?skip=0&take=1&page=1&pageSize=1")["rows"]["Devices"]).Single();
            Assert.Equal("ABC1234", device["ServiceTag"]);
            Assert.Equal("01", device["NodeId"]);
            Assert.Equal("Success", device["CollectionStatus"]);
            Assert.Equal("Collection completed", device["StatusMsg"]);
        }

        [Fact]
        public void CredentialUpdateIsReadBackMaskedRefusedWhileAJobRunsAndReset()
        {
            Assert.Equal("Success", site.Post("/Device/UpdateDeviceCredential", "CredentialType", "LINUX", "UserName", "CORP\\diag2", "Password", "new-secret", "ServiceTag", "LNX4567", "ShowEditCredentialReminder", "1"));
            // The reply reads model#type#user#password; the single backslash of the user name
            // comes back doubled, and the password comes back as ten asterisks, not as posted.
            Assert.Equal("Success|PowerEdge R650#LINUX#CORP\\\\diag2#**********", site.Text("admin", "/Device/GetDeviceDetails?deviceServiceTag=LNX4567"));

            // nodeId=null starts a job for a device without a node, so the update that follows is
            // refused while that job runs.
            site.Text("admin", "/Device/ExecuteRunDiagnosticsJob?deviceServiceTag=LNX4567&nodeId=null");
            Assert.Equal("DiagnosticJobAlreadyRunning|LNX4567|", site.Post("/Device/UpdateDeviceCredential", "CredentialType", "LINUX", "UserName", "other", "Password", "**********", "ServiceTag", "LNX4567"));
            Assert.Contains("diag2#", site.Text("admin", "/Device/GetDeviceDetails?deviceServiceTag=LNX4567"));
            // Three polls, the count the diagnostics run needed, step this job through its states
            // before the reset.
            for (int step = 0; step < 3; step++)
            {
                site.Post("/Device/GetCollectionStatus", "serviceTags", "LNX4567");
            }

            Assert.Equal("Success", site.Post("/Device/ResetDeviceCredential", "ServiceTag", "LNX4567"));
            // After the reset user and password are both empty, so the reply ends in two bare
            // separators.
            Assert.Equal("Success|PowerEdge R650#LINUX##", site.Text("admin", "/Device/GetDeviceDetails?deviceServiceTag=LNX4567"));
            // The reminder box that the first update set to 1 is no longer checked.
            Assert.DoesNotContain("value=\"1\" checked", site.Text("admin", "/Device/EditCredential?ServiceTag=LNX4567"));
        }

        [Fact]
        public void TestReportListsTheTestsJustRun()
        {
            // An empty test list answers an empty body rather than a status word.
            Assert.Equal(string.Empty, site.Text("admin", "/Dashboard/ExecuteNetworkValidationTest?selTests="));
            // Failed because one of the two tests fails: the rows below show Internet passing and
            // the FTP server failing.
            Assert.Equal("Failed", site.Text("admin", "/Dashboard/ExecuteNetworkValidationTest?selTests=Internet,FTP_Server"));

            // Form names map onto report names, Internet to Internet_Access_Check and FTP_Server
            // to FTPServer_Access_Check; an operator may read the report.
            dynamic rows = site.Json("operator", "/Dashboard/GetTestReport")["rows"];
            Assert.Contains(rows, (Predicate<dynamic>)(r => r["ConnectivityTestName"] == "Internet_Access_Check" && r["Status"] == "Success"));
            Assert.Contains(rows, (Predicate<dynamic>)(r => r["ConnectivityTestName"] == "FTPServer_Access_Check" && r["Status"] == "Failed"));
            Assert.Equal(new object[] { "The FTP server cannot be reached." }, site.Json("operator", "/Dashboard/CheckRestException")["rows"]);
        }

        [Fact]
        public void CloudTabCarriesATokenOfTheClientDetails()
        {
            string page = site.Text("admin", "/CloudUI/CloudUIContainer?cloudTabName=Support%20Portal");
            // The src attribute is HTML-encoded, so &amp; between query parameters is decoded
            // before the Uri is built.
            Uri source = new Uri(HttpUtility.HtmlDecode(Regex.Match(page, "<iframe src=\"([^\"]+)\"").Groups[1].Value));
            var query = HttpUtility.ParseQueryString(source.Query);

            // GetLeftPart with UriPartial.Path drops the query, leaving the address on the port
            // that SiteFixture waits on for the PluginService process.
            Assert.Equal("http://127.0.0.1:8733/PluginService", source.GetLeftPart(UriPartial.Path));
            Assert.Equal("TX-100245", query["id"]);
            // dsat is Base64 of AES ciphertext under this key with a zero IV; Aes.Create defaults
            // to CBC with PKCS7 padding, so nothing else is needed to decrypt it.
            using (var aes = Aes.Create())
            using (var decryptor = aes.CreateDecryptor(Convert.FromBase64String("ja8jBhcuM8gihcsCCR8LKHEBYmTKyyzgO67aMIm+qVs="), new byte[16]))
            using (var reader = new StreamReader(new CryptoStream(new MemoryStream(Convert.FromBase64String(query["dsat"])), decryptor, CryptoStreamMode.Read)))
            {
                // The plain text is itself a query string, whose clientId matches the id parameter
                // of the address.
                var details = HttpUtility.ParseQueryString(reader.ReadToEnd());
                Assert.Equal("TX-100245", details["clientId"]);
                Assert.Equal("Northwind Traders", details["CompanyName"]);
                Assert.Equal("en-US", details["Locale"]);
            }
            // An unknown tab name redirects to the cases page; the fixture does not follow
            // redirects, so the Location header is read.
            Assert.EndsWith("/Case/AllCases", site.Get("admin", "/CloudUI/CloudUIContainer?cloudTabName=Unknown").Headers.Location.OriginalString);
        }
    }
}
