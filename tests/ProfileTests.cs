/*
 * Exercises the profile pages and actions as admin: preferences, contact info, log collection
 * schedules, proxy, system credential, SMTP and initial registration. Each test posts a form,
 * checks the text reply, then reads the page back through Page and looks for HTML fragments of the
 * saved values. Page drops carriage returns so fragments match whatever line endings the page
 * uses. The registration test restarts the PluginService process from an edited seed and restarts
 * it from the default seed in a finally block, so later tests see the usual state even when an
 * assertion fails.
 */
using System;
using System.Net;
using Xunit;

namespace Torritix.Services.PHome.Web.Tests
{
    [Collection("Site")]
    public class ProfileTests
    {
        private readonly SiteFixture site;

        public ProfileTests(SiteFixture site)
        {
            this.site = site;
        }

        private string Page(string name)
        {
            return site.Text("admin", "/Profile/" + name).Replace("\r", "");
        }

        [Fact]
        public void PreferencesAreSavedAndShown()
        {
            // UpdatePreferences answers JSON; ReportingOptInResult is false here because no
            // ReportingOptInOptOut field is posted, and true further down where it is posted as 1.
            Assert.Equal("{\"data\":{\"Status\":\"Success\",\"ReportingOptInResult\":false}}",
                site.Post("/Profile/UpdatePreferences", "EmailNotification", "1", "LanguageID", "fr", "MaintenenceMode", "1", "Pii", "1"));
            string page = Page("Preferences");
            Assert.Contains("name=\"MaintenenceMode\" value=\"1\" checked=\"checked\"", page);
            // The reporting box is shown unchecked after the first update.
            Assert.Contains("name=\"ReportingOptInOptOut\" value=\"1\" />", page);
            Assert.Contains("<option value=\"fr\" selected=\"selected\">", page);
            // With MaintenenceMode on, the page shows the maintenance notice.
            Assert.Contains("Maintenance mode is on", page);

            Assert.Equal("Success", site.Post("/Profile/UpdatePreferEmailLanguage", "languageCode", "de"));
            // An empty language code is refused with Failed.
            Assert.Equal("Failed", site.Post("/Profile/UpdatePreferEmailLanguage", "languageCode", ""));
            Assert.Equal("{\"data\":{\"Status\":\"Success\",\"ReportingOptInResult\":true}}", site.Post("/Profile/UpdatePreferences", "LanguageID", "de", "ReportingOptInOptOut", "1"));
            Assert.Contains("<option value=\"de\" selected=\"selected\">", Page("Preferences"));
        }

        [Fact]
        public void ContactInfoIsSavedAndAnEmptyCompanyIsRefused()
        {
            string[] contact = { "CompanyName", "Fabrikam", "CountryCode", "GB", "PrimaryFirstName", "Lee", "PrimaryLastName", "Chen", "PrimaryPhone1", "+44 20 5550 1000", "PrimaryPhone2", "", "PrimaryEmail", "lee@fabrikam.example", "SecondaryFirstName", "", "SecondaryLastName", "", "SecondaryPhone1", "", "SecondaryPhone2", "", "SecondaryEmail", "" };
            // The string array is passed straight as the name, value pairs of the form.
            Assert.Equal("Success", site.Post("/Profile/UpdateContactInfo", contact));

            string page = Page("ContactInfo");
            Assert.Contains("name=\"PrimaryEmail\" id=\"PrimaryEmail\" value=\"lee@fabrikam.example\"", page);
            Assert.Contains("<option value=\"GB\" selected=\"selected\">United Kingdom</option>", page);

            // contact[1] is the company name's value; emptying it gives the error reply
            // field|rule.
            contact[1] = "";
            Assert.Equal("InputContainsErrors|CompanyName|REQUIRED", site.Post("/Profile/UpdateContactInfo", contact));
        }

        [Fact]
        public void WeeklyAndMonthlySchedulesAreSavedReadBackAndGetANextRun()
        {
            // The ten-asterisk password keeps the stored Linux password; logType chooses which
            // group of schedule fields is read.
            Assert.Equal("Success", site.Post("/Profile/UpdateCredentials", "CredentialType", "Linux", "LinuxUserName", "root", "LinuxPassword", "**********",
                "logType", "LogPeriodWeekly", "WeekTime", "3", "weekType", "Weekly", "WeekDay", "Wednesday", "WeekTimeType", "PM"));
            // The reply is a JSON string of | fields: a marker, the category, the weekly fields,
            // then defaults for the monthly ones (Monday, 0, AM, Monthly).
            Assert.Equal("\"NoDefault|Weekly|Weekly|Wednesday|3|PM|Monday|0|AM|Monthly\"", site.Text("admin", "/Profile/LogCollection?credentialType=Linux"));

            // CMC accepts an empty user name and password, unlike ESXi at the end of this test.
            Assert.Equal("Success", site.Post("/Profile/UpdateCredentials", "CredentialType", "CMC", "CMCUserName", "", "CMCPassword", "",
                "logType", "LogPeriodMonthly", "MonthTime", "11", "MonthDay", "Friday", "MonthTimeType", "AM", "MonthRange", "Month", "MothlyDayType", "Third"));
            // Here the weekly fields carry defaults, Weekly|Monday|0|AM, and the monthly ones
            // follow as Third|Friday|11|AM|Month.
            Assert.Equal("\"DefaultCorn|Monthly|Weekly|Monday|0|AM|Third|Friday|11|AM|Month\"", site.Text("admin", "/Profile/LogCollection?credentialType=CMC"));
            Assert.Contains("name=\"CMCUserName\"", Page("Credentials"));

            string next = site.Post("/Profile/GetNextStartDate", "logType", "LogPeriodMonthly", "MonthTime", "11", "MonthDay", "Friday", "MonthTimeType", "AM", "MonthRange", "Month", "MothlyDayType", "Third");
            // The reply is Success| followed by a date that DateTime.Parse reads.
            DateTime nextRun = DateTime.Parse(next.Substring("Success|".Length));
            Assert.Equal(DayOfWeek.Friday, nextRun.DayOfWeek);
            // The first Friday falls on day 1 to 7, so the third, fourteen days later, falls on
            // day 15 to 21.
            Assert.InRange(nextRun.Day, 15, 21);
            Assert.Equal(11, nextRun.Hour);

            // ESXi requires a user name, and the error names the field UserName, not VMUserName.
            Assert.Equal("InputContainsErrors|UserName|REQUIRED", site.Post("/Profile/UpdateCredentials", "CredentialType", "ESXi", "VMUserName", "", "VMPassword", "secret",
                "logType", "LogPeriodWeekly", "WeekTime", "0", "weekType", "Weekly", "WeekDay", "Monday", "WeekTimeType", "AM"));
        }

        [Fact]
        public void ProxySettingsAreSavedRevokedAndChecked()
        {
            // 8733 is the port SiteFixture waits on for the PluginService process, so the proxy
            // there can be reached and the settings are saved.
            Assert.Equal("Success|The proxy settings were saved.", site.Post("/Profile/UpdateProxySettings", "UseProxySettings", "1", "ServerAddress", "127.0.0.1", "PortNumber", "8733",
                "UseProxyAuthentication", "1", "UserName", "proxyuser", "Password", "p", "PasswordModified", "1"));
            string page = Page("ProxySettings");
            Assert.Contains("name=\"PortNumber\" id=\"PortNumber\" value=\"8733\"", page);
            // The saved proxy password comes back as ten asterisks.
            Assert.Contains("name=\"Password\" id=\"ProxyPassword\" value=\"**********\"", page);
            // Port 9 cannot be reached, so the save fails.
            Assert.Equal("Failed|The proxy server cannot be reached.", site.Post("/Profile/UpdateProxySettings", "UseProxySettings", "1", "ServerAddress", "127.0.0.1", "PortNumber", "9", "UserName", "", "Password", ""));

            // An empty address with the proxy on names ServerAddress with no rule after it.
            Assert.Equal("InputContainsErrors|ServerAddress", site.Post("/Profile/UpdateProxySettings", "UseProxySettings", "1", "ServerAddress", "", "PortNumber", "3128", "UserName", "", "Password", ""));
            // Leaving out UseProxySettings turns the proxy off, and the connectivity tests below
            // then pass without it.
            Assert.Equal("Success|The proxy settings were turned off.", site.Post("/Profile/UpdateProxySettings", "ServerAddress", "", "PortNumber", "", "UserName", "", "Password", ""));
            Assert.Equal("Success", site.Text("admin", "/Profile/DoConnectivityTest"));
            Assert.Equal("Success", site.Text("admin", "/Profile/DoOnlyInternetTest"));
        }

        [Fact]
        public void SystemCredentialIsTakenOnlyFromAnAdmin()
        {
            // An unknown user or a wrong password gives the same answer.
            Assert.Equal("Failed|The user name or password is not correct.", site.Post("/Profile/UpdateSystemCreds", "UserName", "stranger", "Password", "x", "PasswordModified", "1"));
            // A known user who is not an administrator is refused.
            Assert.Equal("Failed|The user is not an administrator.", site.Post("/Profile/UpdateSystemCreds", "UserName", "operator", "Password", "x", "PasswordModified", "1"));
            // With PasswordModified 0 the masked password is not taken as new; the reply is spelt
            // Successfull.
            Assert.Equal("Successfull", site.Post("/Profile/UpdateSystemCreds", "UserName", "Admin", "Password", "**********", "PasswordModified", "0", "TriggerDeviceInventory", "1"));
            Assert.Contains("name=\"UserName\" id=\"SystemUserName\" value=\"Admin\"", Page("SystemCredential"));
        }

        [Fact]
        public void SmtpSettingsAreSavedAndTheServerIsTried()
        {
            // The spaces around the domain are posted on purpose; port 8025 gives the connection
            // failure.
            Assert.Equal("Failed|Unable to connect to the SMTP server.", site.Post("/Profile/UpdateSmtpSettings", "Domain", " 127.0.0.1 ", "Port", "8025", "UserName", "", "Password", ""));
            // Port 8733 is accepted, and the reply is again spelt Successfull.
            Assert.Equal("Successfull", site.Post("/Profile/UpdateSmtpSettings", "Domain", "127.0.0.1", "Port", "8733", "UseAuth", "1", "UserName", "mailer", "Password", "m", "PasswordModified", "1"));
            string page = Page("SmtpSettings");
            Assert.Contains("name=\"Port\" id=\"Port\" value=\"8733\"", page);
            Assert.Contains("name=\"UseAuth\" value=\"1\" checked=\"checked\"", page);
        }

        [Fact]
        public void RegistrationRedirectsThePagesUntilTheContactInfoIsSaved()
        {
            // Pairs of old and new seed text: registration is marked not done and the install as
            // fresh, so the site treats the instance as unregistered.
            site.RestartService("<RegistrationDone>true</RegistrationDone>", "<RegistrationDone>false</RegistrationDone>",
                "<FreshInstallation>false</FreshInstallation>", "<FreshInstallation>true</FreshInstallation>");
            try
            {
                // Until registration ends, a normal page redirects to InitialRegistration.
                Assert.Equal("/Profile/InitialRegistration", site.Get("admin", "/Device/Devices").Headers.Location.OriginalString);
                string page = Page("InitialRegistration");
                Assert.Contains("Welcome.", page);
                Assert.Contains("name=\"CompanyName\" id=\"CompanyName\" value=\"Northwind Traders\"", page);
                Assert.Contains("name=\"ServerAddress\"", page);
                // The system user name shown here comes from the seed loaded by the restart.
                Assert.Contains("id=\"SystemUserName\" value=\"admin\"", page);
                Assert.Contains("name=\"LanguageID\"", page);

                // Without PrimaryEmail the contact info is refused, and the next request shows
                // pages still redirect.
                Assert.Equal("InputContainsErrors|PrimaryEmail|REQUIRED", site.Post("/Profile/UpdateContactInfo", "CompanyName", "Northwind", "CountryCode", "US", "PrimaryFirstName", "Dana", "PrimaryLastName", "Reyes", "PrimaryPhone1", "1"));
                Assert.Equal(HttpStatusCode.Redirect, site.Get("admin", "/Case/AllCases").StatusCode);
                Assert.Equal("Success", site.Post("/Profile/UpdateContactInfo", "CompanyName", "Northwind", "CountryCode", "US", "PrimaryFirstName", "Dana", "PrimaryLastName", "Reyes", "PrimaryPhone1", "1", "PrimaryEmail", "d@n.example"));

                Assert.Contains("<h1>Cases</h1>", site.Text("admin", "/Case/AllCases"));
                // Once registration is done, InitialRegistration itself redirects to the cases
                // page.
                Assert.EndsWith("/Case/AllCases", site.Get("admin", "/Profile/InitialRegistration").Headers.Location.OriginalString);
            }
            finally
            {
                // With no replacements the default seed is written out unchanged and loaded again.
                site.RestartService();
            }
        }
    }
}
