/*
 * Checks the localized lookups in UIHelper against resource files placed beside the test binaries.
 * The static constructor writes the install path and UI language under
 * LocalizationModel.RegistryKeyPath once, before any test in the class runs, so each lookup can
 * find its resources. The tests cover countries, device validation messages, proxy results and
 * case status.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using Torritix.Services.PHome.Web.Model;
using Torritix.Services.PHome.Web.Model.PluginService;
using Xunit;

namespace Torritix.Services.PHome.Web.Tests
{
    public class UIHelperTests
    {
        static UIHelperTests()
        {
            // The values that the product's setup writes, pointing at the resources beside the tests.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(LocalizationModel.RegistryKeyPath))
            {
                // BaseDirectory usually ends with a separator, and TrimEnd stores the path without
                // it.
                key.SetValue("REG_INSTALLED_BINARY_PATH", AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'));
                key.SetValue("UILanguage", "en-US");
            }
        }

        [Fact]
        public void CountriesAreListedByNameWithTheirCodes()
        {
            var countries = UIHelper.GetLocalizedAllCountries();

            Assert.Contains(countries, c => c.Key == "DE" && c.Value == "Germany");
            // Comparing the values with a sorted copy of themselves proves the list is ordered by
            // display name, not by country code.
            Assert.Equal(countries.Select(c => c.Value).OrderBy(v => v), countries.Select(c => c.Value));
        }

        [Fact]
        public void DeviceValidationMessageIsFoundByCodeInEitherSet()
        {
            // The lowercase "sa_100" and uppercase "SA_103" show that codes are matched regardless
            // of case. An unknown code returns an empty string rather than throwing.
            Assert.Equal("Troubleshooting started", UIHelper.GetLocalizedDeviceValidationMessages("sa_100"));
            Assert.Equal("The device did not answer.", UIHelper.GetLocalizedDeviceValidationMessages("SA_103"));
            Assert.Equal(string.Empty, UIHelper.GetLocalizedDeviceValidationMessages("NO_SUCH_CODE"));
        }

        [Fact]
        public void ProxyResultCodesShareMessages()
        {
            Assert.Equal("The proxy server cannot be reached.", UIHelper.GetLocalizedProxyErrorMessages(ProxyTestResultCode.KO_PROXY_GATEWAY_TIMEOUT, null));
            Assert.Equal("The proxy settings could not be applied.", UIHelper.GetLocalizedProxyErrorMessages(ProxyTestResultCode.KO_PROXY_SETTING_NOT_FOUND, null));
        }

        [Fact]
        public void CaseStatusIsLocalized()
        {
            Assert.Equal("In progress", UIHelper.GetLocalizedCaseStatus(CaseStatus.IN_PROGRESS));
        }
    }
}
