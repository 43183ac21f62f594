/*
 * Reads and writes preferences, contact details, credentials, proxy, system credential and SMTP
 * settings through the shared service client. Each property is a live service call, so reading one
 * property twice makes two calls and may give two different results; keep the returned object for
 * a consistent view. Update methods pass their arguments and out parameters straight through. Only
 * the credentials list is converted, to an array.
 */
using System.Collections.Generic;
using Torritix.Services.PHome.Web.Model.PluginService;

namespace Torritix.Services.PHome.Web.Model
{
    public class PluginProfileModel
    {
        public Preferences PluginPreferences
        {
            get { return LocalizationModel.Service.GetPreferences(); }
        }

        public CustomerHeaderType CustomerInfo
        {
            // Always reads the contact details of group id 1, through the same operation
            // GroupModel uses for any group.
            get { return LocalizationModel.Service.GetContactDetailsForGroup(1); }
        }

        public IEnumerable<DiagnosticCredentials> Credentials
        {
            get { return LocalizationModel.Service.GetCredentials(); }
        }

        public Proxy ProxySettings
        {
            get { return LocalizationModel.Service.GetProxySettings(); }
        }

        public SystemCredential SystemCreds
        {
            get { return LocalizationModel.Service.GetSystemCredentials(); }
        }

        public SmtpSettings SmtpSettings
        {
            get { return LocalizationModel.Service.GetSmtpSettings(); }
        }

        public bool IsRegistrationSetupRequired()
        {
            return LocalizationModel.Service.IsRegistrationSetupRequired();
        }

        public bool IsFreshInstallation()
        {
            return LocalizationModel.Service.IsFreshInstallation();
        }

        public OperationStatus UpdatePreferences(Preferences preferences)
        {
            return LocalizationModel.Service.UpdatePreferences(preferences);
        }

        public OperationStatus UpdatePreferEmailLanguage(string languageCode)
        {
            return LocalizationModel.Service.UpdatePreferEmailLanguage(languageCode);
        }

        public OperationStatus UpdateCustomerInfo(CustomerHeaderType customer, out string errorFieldName, out string errorCode)
        {
            // errorFieldName and errorCode come from the service reply and are returned unchanged.
            return LocalizationModel.Service.UpdateCustomerInfo(customer, out errorFieldName, out errorCode);
        }

        public OperationStatus UpdateCredentials(List<DiagnosticCredentials> credentials, out string errorFieldName, out string errorCode)
        {
            // A null list throws NullReferenceException at ToArray, before the service is called.
            return LocalizationModel.Service.UpdateCredentials(credentials.ToArray(), out errorFieldName, out errorCode);
        }

        public ProxyTestResult UpdateProxySettings(Proxy proxy, out string errorMessage)
        {
            // errorMessage is filled from the reply, alongside the message inside the returned
            // result.
            return LocalizationModel.Service.UpdateProxySettings(proxy, out errorMessage);
        }

        public OperationStatus DoConnectivityTest()
        {
            return LocalizationModel.Service.DoConnectivityTest();
        }

        public OperationStatus DoOnlyInternetTest()
        {
            return LocalizationModel.Service.DoOnlyInternetTest();
        }

        public SystemCredentialTestResult UpdateSystemCredentials(SystemCredential credential, bool triggerDeviceInventory)
        {
            // triggerDeviceInventory is forwarded as given.
            return LocalizationModel.Service.UpdateSystemCredentials(credential, triggerDeviceInventory);
        }

        public SmtpTestResult UpdateSmtpSettings(SmtpSettings settings)
        {
            return LocalizationModel.Service.UpdateSmtpSettings(settings);
        }
    }
}
