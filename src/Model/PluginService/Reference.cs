/*
 * Declares the WCF contract that every model calls through LocalizationModel.Service, the plain
 * data classes carried over it, and the client that opens the channel. Models convert their lists
 * to arrays before calling, and read back arrays, dictionaries or result objects. The data classes
 * carry no contract attributes, so the serializer maps their public properties by name. Renaming a
 * property, an enum member or the contract namespace changes the messages and breaks agreement
 * with the service.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Torritix.Services.PHome.Web.Model.Models;

namespace Torritix.Services.PHome.Web.Model.PluginService
{
    /// <summary>
    /// Service reference of the PluginService: the contract, its data types and the client.
    /// </summary>
    [ServiceContract(Namespace = "http://torritix.com/phome/PluginService")]
    public interface IPluginService
    {
        /// <summary>
        /// SecurityModel calls this with the current request's identity name; the reply is one of
        /// UserType's three values.
        /// </summary>
        [OperationContract] UserType GetUserType(string userName);
        [OperationContract] bool IsRegistrationSetupRequired();
        [OperationContract] bool IsFreshInstallation();
        [OperationContract] string GetPHomeVersion();
        [OperationContract] string GetPHomeClientID();
        [OperationContract] bool IsUpdateAvailable();
        [OperationContract] void TriggerAutoUpdate();
        [OperationContract] CloudUIInfo GetCloudUIInfo();
        /// <summary>
        /// Backs CaseModel.Cases, which returns the array as an IEnumerable without copying it.
        /// </summary>
        [OperationContract] CaseOverview[] GetAllCases();
        /// <summary>
        /// CaseModel and PluginProfileModel both forward to this same operation.
        /// </summary>
        [OperationContract] OperationStatus DoConnectivityTest();
        [OperationContract] OperationStatus DoOnlyInternetTest();
        /// <summary>
        /// DashboardModel builds this array from its List with ToArray, so a null list fails on the
        /// client before any message is sent.
        /// </summary>
        [OperationContract] OperationStatus ExecuteNetworkValidationTest(NetworkValidationType[] tests);
        /// <summary>
        /// DashboardModel sorts and reshapes these rows. GetRestException returns the same row
        /// type, which DashboardModel passes on unsorted.
        /// </summary>
        [OperationContract] ConnectivityTestResult[] GetTestReport();
        [OperationContract] ConnectivityTestResult[] GetRestException();
        /// <summary>
        /// With the fault contract, a failure the service reports this way reaches the caller as
        /// FaultException&lt;InvalidOMEInstallation&gt;. DeviceModel doesn't catch it, so it rises
        /// to DeviceModel's caller.
        /// </summary>
        [OperationContract, FaultContract(typeof(InvalidOMEInstallation))] DeviceList GetAllDevices();
        [OperationContract, FaultContract(typeof(InvalidOMEInstallation))] DiagnosticCredentials GetDeviceDetails(string serviceTag);
        [OperationContract, FaultContract(typeof(InvalidOMEInstallation))] Dictionary<string, string> ExecuteRunDiagnosticsJob(string serviceTag);
        [OperationContract, FaultContract(typeof(InvalidOMEInstallation))] Dictionary<string, string> GetCollectionStatus(string serviceTags);
        /// <summary>
        /// Both ref strings are sent to the service and returned in the reply, so after the call
        /// the caller's variables hold the service's values.
        /// </summary>
        [OperationContract, FaultContract(typeof(InvalidOMEInstallation))] OperationStatus UpdateDeviceCredential(DiagnosticCredentials credential, string serviceTag, ref string failedMessages, ref string successMessages);
        [OperationContract, FaultContract(typeof(InvalidOMEInstallation))] OperationStatus ResetDeviceCredential(string serviceTag);
        [OperationContract] bool GetReminderCurrentStatus();
        [OperationContract] OperationStatus UpdateReminderCurrentStatus(bool showReminder);
        /// <summary>
        /// Read by GroupModel.Groups, and also through DeviceModel to build the name-to-count
        /// dictionary.
        /// </summary>
        [OperationContract] DeviceGroup[] GetAllGroups();
        [OperationContract] DeviceGroupTestResult SaveGroupDetails(string groupName, string description);
        [OperationContract] DeviceGroupTestResult UpdateGroupDetails(int groupId, string groupName, string description);
        [OperationContract] DeviceGroupTestResult DeleteGroup(int groupId);
        /// <summary>
        /// GroupModel's GetGroupedDevices and GetUngroupedDevices both land here with the caller's
        /// groupId.
        /// </summary>
        [OperationContract, FaultContract(typeof(InvalidOMEInstallation))] DeviceList GetGroupedDevices(int groupId);
        /// <summary>
        /// Both tag arrays come from List.ToArray in GroupModel, so both lists must be non-null.
        /// </summary>
        [OperationContract, FaultContract(typeof(InvalidOMEInstallation))] DeviceGroupTestResult ManageDevicesForGroup(int groupId, string[] groupTags, string[] defaultGroupTags);
        [OperationContract] DiagnosticCredentials[] GetGroupCredentials(int groupId);
        [OperationContract] GroupAssetsDeviceModel[] GetDeviceTypesForDevicesinGroup(int groupId);
        [OperationContract] DeviceGroupTestResult UpdateGroupDeviceModelCredentials(int groupId, DiagnosticCredentials credentials);
        /// <summary>
        /// PluginProfileModel.CustomerInfo calls this with group id 1; GroupModel calls it with any
        /// id.
        /// </summary>
        [OperationContract] CustomerHeaderType GetContactDetailsForGroup(int groupId);
        [OperationContract] DeviceGroupTestResult UpdateGroupContactDetails(int groupId, CustomerHeaderType customer);
        /// <summary>
        /// errorFieldName and errorCode are read from the reply and handed straight out through
        /// PluginProfileModel.UpdateCustomerInfo.
        /// </summary>
        [OperationContract] OperationStatus UpdateCustomerInfo(CustomerHeaderType customer, out string errorFieldName, out string errorCode);
        [OperationContract] Preferences GetPreferences();
        [OperationContract] OperationStatus UpdatePreferences(Preferences preferences);
        [OperationContract] OperationStatus UpdatePreferEmailLanguage(string languageCode);
        [OperationContract] DiagnosticCredentials[] GetCredentials();
        /// <summary>
        /// Returns the same out pair as UpdateCustomerInfo, for a batch built from the caller's
        /// credentials list.
        /// </summary>
        [OperationContract] OperationStatus UpdateCredentials(DiagnosticCredentials[] credentials, out string errorFieldName, out string errorCode);
        [OperationContract] Proxy GetProxySettings();
        /// <summary>
        /// The reply carries a ProxyTestResult with its own Message, plus this separate out
        /// errorMessage.
        /// </summary>
        [OperationContract] ProxyTestResult UpdateProxySettings(Proxy proxy, out string errorMessage);
        [OperationContract] SystemCredential GetSystemCredentials();
        /// <summary>
        /// triggerDeviceInventory arrives unchanged from PluginProfileModel.
        /// </summary>
        [OperationContract] SystemCredentialTestResult UpdateSystemCredentials(SystemCredential credential, bool triggerDeviceInventory);
        [OperationContract] SmtpSettings GetSmtpSettings();
        [OperationContract] SmtpTestResult UpdateSmtpSettings(SmtpSettings settings);
    }

    /// <summary>
    /// Values travel by name, so renaming a member changes what the service must send.
    /// </summary>
    public enum UserType { Unknown, DISAdmin, DISUser }

    /// <summary>
    /// Look-alike members such as Success and Successfull, or Failed and Failure, are distinct
    /// values, so a check against one does not match the others.
    /// </summary>
    public enum OperationStatus
    {
        Unknown, Success, Successfull, Failed, Failure, Error, INALID_INPUT, InputContainsErrors,
        Unauthorized, Inapplicable, DiagnosticJobAlreadyRunning
    }

    /// <summary>
    /// Two naming styles sit side by side, for example WINDOWS and Windows. They are separate
    /// values and compare unequal.
    /// </summary>
    public enum CredentialType
    {
        WINDOWS, LINUX, IDRAC_LOCAL, IDRAC_NATIVE, WEBSERVER, POWEREVAULT_ARRAY, SENSEONLY_DEVICE, POWERCONNECT_SWITCH,
        GENERIC_DEVICE, Windows, Linux, ESXi, iDrac7, CMC, PowerConnect, EqualLogic, CompellentController, PhysicalConnect
    }

    /// <summary>
    /// DashboardModel shows these names, underscores included, as test names via ToString.
    /// </summary>
    public enum NetworkValidationType
    {
        Internet_Access_Check, UploadServer_Access_Check, SupportAssistServer_Access_Check, FTPServer_Access_Check,
        Local_SMTPServer_Access_Check, OME_Service_Access_Check
    }

    public enum CaseStatus { NO_CASE, SUBMITTED, OPEN, IN_PROGRESS, CUSTOMER_DEFERRED, REOPEN }

    public enum DeviceGroupErrorCode { None, GroupIsValid, GroupNotFound }

    public enum ProxyTestResultCode
    {
        OK_PROXY_SETTING_SAVED, OK_PROXY_SETTING_REVOKED, OK_PROXY_CONNECTION_SUCCEED, OK_CLIENT_REGISTER_SUCCEED,
        OK_EMAILREPORT_ON, KO_CLIENT_REGISTER_FAILED, KO_PROXY_AUTH_REQUIRED, KO_PROXY_CONNECTION_TIMEOUT,
        KO_PROXY_GATEWAY_TIMEOUT, KO_PROXY_SETTING_NAME_COULD_NOT_BE_RESOLVED, KO_PROXY_SETTING_NOT_FOUND,
        KO_PROXY_SETTING_SAVE_FAILED, KO_XML_SERIALIZATION_SAVING_FAILED
    }

    public enum SmtpTestResultCode { OK_TCP_CONNECTION_SUCCEED, KO_TCP_CONNECTION_FAILED, KO_TCP_CONNECTION_NO_RESPONSE }

    public enum RestErrorCode { NONE, SUCCESS, NONADMIN_LOGIN, UNAUTHORIZED_USER_LOGIN }

    /// <summary>
    /// Detail of the fault declared on the device operations; only Message is carried.
    /// </summary>
    public class InvalidOMEInstallation
    {
        public string Message { get; set; }
    }

    public class CaseOverview
    {
        public string CaseNumber { get; set; }
        public string ServiceTag { get; set; }
        public string DeviceName { get; set; }
        public string Title { get; set; }
        public CaseStatus Status { get; set; }
        public string DateOpened { get; set; }
    }

    /// <summary>
    /// DeviceModel pages this list with Skip and Take, and its Count becomes the total.
    /// </summary>
    public class DeviceList
    {
        public List<Device> Devices { get; set; }
    }

    public class Device
    {
        public string ServiceTag { get; set; }
        public string NodeId { get; set; }
        public string DeviceName { get; set; }
        public string DeviceType { get; set; }
        public string GroupName { get; set; }
        public string CollectionStatus { get; set; }
        public string DiagnosticErrorCode { get; set; }
        public string StatusMsg { get; set; }
        public string FilterStatusMsg { get; set; }
    }

    /// <summary>
    /// Password, PowerConnectEnablePassword and CommunityString each have a matching Modified flag,
    /// sent as a separate member beside the value.
    /// </summary>
    public class DiagnosticCredentials
    {
        public CredentialType CredentialType { get; set; }
        public string DeviceType { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool PasswordModified { get; set; }
        public string PowerConnectEnablePassword { get; set; }
        public bool PowerConnectEnablePasswordModified { get; set; }
        public string CommunityString { get; set; }
        public bool CommunityStringModified { get; set; }
        public string CronString { get; set; }
        public bool IsLogFrequencyModified { get; set; }
        public bool ShowOverwriteConfirmation { get; set; }
        public bool RemoveCustomCredentials { get; set; }
    }

    public class GroupAssetsDeviceModel
    {
        public string DeviceModel { get; set; }
        public CredentialType CredentialType { get; set; }
    }

    /// <summary>
    /// DeviceModel uses GroupName as a dictionary key, so two groups with the same name make that
    /// call throw ArgumentException.
    /// </summary>
    public class DeviceGroup
    {
        public int GroupId { get; set; }
        public string GroupName { get; set; }
        public string Description { get; set; }
        public int DeviceCount { get; set; }
    }

    /// <summary>
    /// OperationStatus says whether the call worked; ResultCode adds the group-specific reason.
    /// </summary>
    public class DeviceGroupTestResult
    {
        public OperationStatus OperationStatus { get; set; }
        public DeviceGroupErrorCode ResultCode { get; set; }
    }

    /// <summary>
    /// The lower-case names ending in Field are the element names on the wire, so they must stay
    /// exactly as written.
    /// </summary>
    public class CustomerHeaderType
    {
        public string companyNameField { get; set; }
        public string countryCodeISOField { get; set; }
        public ContactType primaryContactField { get; set; }
        public ContactType secondaryContactField { get; set; }
        public AddressType shippingContactField { get; set; }
    }

    public class ContactType
    {
        public string firstNameField { get; set; }
        public string lastNameField { get; set; }
        public string phoneNumber1Field { get; set; }
        public string phoneNumber2Field { get; set; }
        public string emailAddressField { get; set; }
        public string preferContactMethodField { get; set; }
        public string preferContactTimeframeField { get; set; }
        public string timeZoneField { get; set; }
    }

    public class AddressType
    {
        public string addressLine1Field { get; set; }
        public string addressLine2Field { get; set; }
        public string addressLine3Field { get; set; }
        public string cityField { get; set; }
        public string countryField { get; set; }
        public string stateField { get; set; }
        public string zipField { get; set; }
    }

    /// <summary>
    /// LocalizationModel reads MaintenenceMode through a full GetPreferences call.
    /// </summary>
    public class Preferences
    {
        public bool EmailNotificationEnabled { get; set; }
        public string EmailPreferredLanguage { get; set; }
        public bool MaintenenceMode { get; set; }
        public bool AutorunDiagnosticTools { get; set; }
        public bool EnableScheduledDiags { get; set; }
        public bool FilterPII { get; set; }
        public bool AutoUpdateOption { get; set; }
        public bool ReportingOptIn { get; set; }
    }

    /// <summary>
    /// PortNumber is text, so the service, not this client, decides whether it is a valid port.
    /// </summary>
    public class Proxy
    {
        public bool UseProxySettings { get; set; }
        public string ServerAddress { get; set; }
        public string PortNumber { get; set; }
        public bool UseProxyAuthentication { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool PasswordModified { get; set; }
    }

    public class ProxyTestResult
    {
        public OperationStatus OperationStatus { get; set; }
        public ProxyTestResultCode ResultCode { get; set; }
        public string Message { get; set; }
    }

    public class SystemCredential
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool PasswordModified { get; set; }
    }

    public class SystemCredentialTestResult
    {
        public OperationStatus OperationStatus { get; set; }
        public RestErrorCode ResultCode { get; set; }
    }

    public class SmtpSettings
    {
        public string Domain { get; set; }
        public string Port { get; set; }
        public bool UseSmtpAuthentication { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool PasswordModified { get; set; }
        public bool RequireSSL { get; set; }
    }

    public class SmtpTestResult
    {
        public OperationStatus OperationStatus { get; set; }
        public SmtpTestResultCode ResultCode { get; set; }
    }

    /// <summary>
    /// ErrorCode is looked up for localized text only when Passed is false. TestRunDateTime drives
    /// DashboardModel's newest-first order.
    /// </summary>
    public class ConnectivityTestResult
    {
        public NetworkValidationType TestType { get; set; }
        public bool Passed { get; set; }
        public string ErrorCode { get; set; }
        public System.DateTime TestRunDateTime { get; set; }
    }

    /// <summary>
    /// The implicit parameterless constructor makes ClientBase take its endpoint from the
    /// application configuration. LocalizationModel keeps one instance and replaces it in
    /// ResetConnection.
    /// </summary>
    public class PluginServiceClient : ClientBase<IPluginService>
    {
        /// <summary>
        /// The operations of the service, over this client's channel.
        /// </summary>
        public IPluginService Service
        {
            // Channel is ClientBase's proxy, so calls go over this client's connection. After
            // Abort, the instance can't be reused, which is why ResetConnection makes a new one.
            get { return Channel; }
        }
    }
}
