// The operations of the PluginService stand-in (see Program.cs), answered from the state that the seed
// and the earlier calls left.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.ServiceModel;
using Torritix.Services.PHome.Web.Model.Models;
using Torritix.Services.PHome.Web.Model.PluginService;

namespace Torritix.Services.PHome.PluginService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class PluginServiceStandIn : IPluginService
    {
        private const int DefaultGroupId = 1;
        private static readonly string[] JobSteps = { "SA_100", "DIAGNOSTICS_INSTALL_PROGRESS", "SA_101" };
        private static readonly NetworkValidationType[] BackendTests =
        {
            NetworkValidationType.Internet_Access_Check, NetworkValidationType.UploadServer_Access_Check,
            NetworkValidationType.SupportAssistServer_Access_Check
        };

        private readonly Seed seed;
        private readonly List<Group> groups = new List<Group>();
        private readonly Dictionary<SeedDevice, int> jobs = new Dictionary<SeedDevice, int>();
        private readonly List<ConnectivityTestResult> report = new List<ConnectivityTestResult>();
        private List<ConnectivityTestResult> lastFailures = new List<ConnectivityTestResult>();
        private bool showReminder = true;

        private class Group
        {
            public int Id;
            public string Name;
            public string Description;
            public CustomerHeaderType Contact;
            public Dictionary<CredentialType, DiagnosticCredentials> Credentials = new Dictionary<CredentialType, DiagnosticCredentials>();
        }

        public PluginServiceStandIn(Seed seed)
        {
            this.seed = seed;
            groups.Add(new Group { Id = DefaultGroupId, Name = "Default Group", Description = "Devices of no other group", Contact = seed.Contact });
        }

        public UserType GetUserType(string userName)
        {
            SeedUser user = seed.Users.FirstOrDefault(u => string.Equals(u.Name, userName, StringComparison.OrdinalIgnoreCase));
            return user == null ? UserType.Unknown : user.Type;
        }

        public bool IsRegistrationSetupRequired() { return !seed.RegistrationDone; }
        public bool IsFreshInstallation() { return seed.FreshInstallation; }
        public string GetPHomeVersion() { return seed.InstalledVersion; }
        public string GetPHomeClientID() { return seed.ClientId; }
        public CloudUIInfo GetCloudUIInfo() { return seed.CloudUI; }
        public CaseOverview[] GetAllCases() { return seed.Cases; }

        public bool IsUpdateAvailable()
        {
            return new Version(seed.AvailableVersion) > new Version(seed.InstalledVersion);
        }

        public void TriggerAutoUpdate()
        {
            if (IsUpdateAvailable())
            {
                seed.InstalledVersion = seed.AvailableVersion;
            }
        }

        // Connectivity: each test opens a TCP connection to its host:port of the seed.
        public OperationStatus DoConnectivityTest()
        {
            return RunTests(BackendTests) ? OperationStatus.Successfull : OperationStatus.Failed;
        }

        public OperationStatus DoOnlyInternetTest()
        {
            return RunTests(new[] { NetworkValidationType.Internet_Access_Check }) ? OperationStatus.Successfull : OperationStatus.Failed;
        }

        public OperationStatus ExecuteNetworkValidationTest(NetworkValidationType[] tests)
        {
            if (tests == null || tests.Length == 0)
            {
                return OperationStatus.Unknown;
            }
            return RunTests(tests) ? OperationStatus.Success : OperationStatus.Error;
        }

        public ConnectivityTestResult[] GetTestReport() { return report.ToArray(); }
        public ConnectivityTestResult[] GetRestException() { return lastFailures.ToArray(); }

        private bool RunTests(IEnumerable<NetworkValidationType> tests)
        {
            var results = tests.Distinct().Select(test =>
            {
                SeedEndpoint endpoint = seed.Endpoints.FirstOrDefault(e => e.Test == test);
                bool passed = endpoint != null && Connect(endpoint.Host, endpoint.Port) == null;
                return new ConnectivityTestResult { TestType = test, Passed = passed, ErrorCode = passed ? null : test.ToString(), TestRunDateTime = DateTime.Now };
            }).ToList();
            report.AddRange(results);
            lastFailures = results.Where(r => !r.Passed).ToList();
            return lastFailures.Count == 0;
        }

        /// <summary>Null when the connection is made, else the socket error (TimedOut when no answer came).</summary>
        private static SocketError? Connect(string host, int port)
        {
            using (var client = new TcpClient())
            {
                try
                {
                    if (!client.ConnectAsync(host, port).Wait(TimeSpan.FromSeconds(2)))
                    {
                        return SocketError.TimedOut;
                    }
                    return null;
                }
                catch (AggregateException e)
                {
                    var socketError = e.InnerException as SocketException;
                    return socketError == null ? SocketError.HostNotFound : socketError.SocketErrorCode;
                }
            }
        }

        /// <summary>As above, for a port given as text: AddressNotAvailable when it is not a number.</summary>
        private static SocketError? Connect(string host, string port)
        {
            int number;
            return int.TryParse(port, out number) ? Connect(host, number) : SocketError.AddressNotAvailable;
        }

        // Devices, read from the managing console.
        private void RequireConsole()
        {
            if (!seed.ConsoleInstalled)
            {
                throw new FaultException<InvalidOMEInstallation>(new InvalidOMEInstallation { Message = "The managing console is not installed." },
                    "The managing console is not installed.");
            }
        }

        /// <summary>The devices of a tag: the whole tag, or the tag before the hyphen of its node id.</summary>
        private IEnumerable<SeedDevice> Devices(string tag)
        {
            return seed.Devices.Where(d => d.ServiceTag == tag || d.ServiceTag.StartsWith(tag + "-"));
        }

        private SeedDevice Device(string tag)
        {
            SeedDevice device = seed.Devices.FirstOrDefault(d => d.ServiceTag == tag) ?? Devices(tag).FirstOrDefault();
            if (device == null)
            {
                throw new FaultException(string.Format("No device has the service tag {0}.", tag));
            }
            return device;
        }

        private Device Listed(SeedDevice d)
        {
            return new Device
            {
                ServiceTag = d.ServiceTag, NodeId = d.NodeId, DeviceName = d.DeviceName, DeviceType = d.DeviceType,
                GroupName = groups.First(g => g.Id == d.GroupId).Name, CollectionStatus = d.CollectionStatus, DiagnosticErrorCode = d.DiagnosticErrorCode
            };
        }

        public DeviceList GetAllDevices()
        {
            RequireConsole();
            return new DeviceList { Devices = seed.Devices.Select(Listed).ToList() };
        }

        public DiagnosticCredentials GetDeviceDetails(string serviceTag)
        {
            RequireConsole();
            SeedDevice device = Device(serviceTag);
            DiagnosticCredentials credentials;
            groups.First(g => g.Id == device.GroupId).Credentials.TryGetValue(device.CredentialType, out credentials);
            credentials = device.Credentials ?? credentials ?? new DiagnosticCredentials { UserName = string.Empty };
            credentials.CredentialType = device.CredentialType;
            credentials.DeviceType = device.DeviceType;
            return credentials;
        }

        public Dictionary<string, string> ExecuteRunDiagnosticsJob(string serviceTag)
        {
            RequireConsole();
            SeedDevice device = Device(serviceTag);
            if (!jobs.ContainsKey(device))
            {
                jobs[device] = 0;
                device.CollectionStatus = "InProgress";
                device.DiagnosticErrorCode = JobSteps[0];
            }
            return new Dictionary<string, string> { { serviceTag, JobSteps[jobs[device]] } };
        }

        /// <summary>Each call reports the next step of each running job; the last step finishes it.</summary>
        public Dictionary<string, string> GetCollectionStatus(string serviceTags)
        {
            RequireConsole();
            var status = new Dictionary<string, string>();
            foreach (string tag in serviceTags.Split(',').Select(t => t.Trim()).Where(t => t.Length > 0))
            {
                SeedDevice device = Device(tag);
                int step;
                if (jobs.TryGetValue(device, out step))
                {
                    device.DiagnosticErrorCode = JobSteps[step];
                    if (step == JobSteps.Length - 1)
                    {
                        jobs.Remove(device);
                        device.CollectionStatus = "Success";
                    }
                    else
                    {
                        jobs[device] = step + 1;
                    }
                }
                status[tag] = device.DiagnosticErrorCode;
            }
            return status;
        }

        public OperationStatus UpdateDeviceCredential(DiagnosticCredentials credential, string serviceTag, ref string failedMessages, ref string successMessages)
        {
            RequireConsole();
            SeedDevice device = Device(serviceTag);
            if (jobs.ContainsKey(device))
            {
                failedMessages = serviceTag;
                return OperationStatus.DiagnosticJobAlreadyRunning;
            }
            device.Credentials = KeepSecrets(device.Credentials ?? GetDeviceDetails(serviceTag), credential);
            successMessages = serviceTag;
            return OperationStatus.Success;
        }

        public OperationStatus ResetDeviceCredential(string serviceTag)
        {
            RequireConsole();
            Device(serviceTag).Credentials = null;
            return OperationStatus.Success;
        }

        public bool GetReminderCurrentStatus() { return showReminder; }

        public OperationStatus UpdateReminderCurrentStatus(bool show)
        {
            showReminder = show;
            return OperationStatus.Success;
        }

        /// <summary>A secret whose ...Modified flag is false keeps its stored value.</summary>
        private static DiagnosticCredentials KeepSecrets(DiagnosticCredentials stored, DiagnosticCredentials given)
        {
            if (stored != null)
            {
                given.Password = given.PasswordModified ? given.Password : stored.Password;
                given.PowerConnectEnablePassword = given.PowerConnectEnablePasswordModified ? given.PowerConnectEnablePassword : stored.PowerConnectEnablePassword;
                given.CommunityString = given.CommunityStringModified ? given.CommunityString : stored.CommunityString;
            }
            return given;
        }

        // Groups.
        private Group FindGroup(int groupId)
        {
            return groups.FirstOrDefault(g => g.Id == groupId);
        }

        private static DeviceGroupTestResult Result(OperationStatus status, DeviceGroupErrorCode code = DeviceGroupErrorCode.None)
        {
            return new DeviceGroupTestResult { OperationStatus = status, ResultCode = code };
        }

        private bool NameTaken(string name, int exceptGroupId)
        {
            return groups.Any(g => g.Id != exceptGroupId && string.Equals(g.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public DeviceGroup[] GetAllGroups()
        {
            return groups.Select(g => new DeviceGroup
            {
                GroupId = g.Id, GroupName = g.Name, Description = g.Description, DeviceCount = seed.Devices.Count(d => d.GroupId == g.Id)
            }).ToArray();
        }

        public DeviceGroupTestResult SaveGroupDetails(string groupName, string description)
        {
            if (string.IsNullOrWhiteSpace(groupName))
            {
                return Result(OperationStatus.Failure);
            }
            if (NameTaken(groupName, 0))
            {
                return Result(OperationStatus.Failure, DeviceGroupErrorCode.GroupIsValid);
            }
            groups.Add(new Group { Id = groups.Max(g => g.Id) + 1, Name = groupName, Description = description, Contact = EmptyContact() });
            return Result(OperationStatus.Success);
        }

        public DeviceGroupTestResult UpdateGroupDetails(int groupId, string groupName, string description)
        {
            Group group = FindGroup(groupId);
            if (group == null || string.IsNullOrWhiteSpace(groupName))
            {
                return Result(OperationStatus.Failure, group == null ? DeviceGroupErrorCode.GroupNotFound : DeviceGroupErrorCode.None);
            }
            if (NameTaken(groupName, groupId))
            {
                return Result(OperationStatus.Failure, DeviceGroupErrorCode.GroupIsValid);
            }
            group.Name = groupName;
            group.Description = description;
            return Result(OperationStatus.Success);
        }

        /// <summary>The devices of a deleted group go back to the default group, which can't be deleted.</summary>
        public DeviceGroupTestResult DeleteGroup(int groupId)
        {
            Group group = FindGroup(groupId);
            if (group == null || groupId == DefaultGroupId)
            {
                return Result(OperationStatus.Failure, group == null ? DeviceGroupErrorCode.GroupNotFound : DeviceGroupErrorCode.None);
            }
            foreach (SeedDevice device in seed.Devices.Where(d => d.GroupId == groupId))
            {
                device.GroupId = DefaultGroupId;
            }
            groups.Remove(group);
            return Result(OperationStatus.Success);
        }

        public DeviceList GetGroupedDevices(int groupId)
        {
            RequireConsole();
            return new DeviceList { Devices = seed.Devices.Where(d => d.GroupId == groupId).Select(Listed).ToList() };
        }

        public DeviceGroupTestResult ManageDevicesForGroup(int groupId, string[] groupTags, string[] defaultGroupTags)
        {
            RequireConsole();
            if (FindGroup(groupId) == null)
            {
                return Result(OperationStatus.Failure, DeviceGroupErrorCode.GroupNotFound);
            }
            foreach (SeedDevice device in defaultGroupTags.Where(t => t.Length > 0).SelectMany(Devices))
            {
                device.GroupId = DefaultGroupId;
            }
            foreach (SeedDevice device in groupTags.Where(t => t.Length > 0).SelectMany(Devices))
            {
                device.GroupId = groupId;
            }
            return Result(OperationStatus.Success);
        }

        /// <summary>The group's credentials for each credential type that it stores or that its devices have.</summary>
        public DiagnosticCredentials[] GetGroupCredentials(int groupId)
        {
            Group group = FindGroup(groupId);
            if (group == null)
            {
                return new DiagnosticCredentials[0];
            }
            return group.Credentials.Keys.Union(seed.Devices.Where(d => d.GroupId == groupId).Select(d => d.CredentialType)).Distinct()
                .Select(type => group.Credentials.ContainsKey(type) ? group.Credentials[type] : new DiagnosticCredentials { CredentialType = type })
                .ToArray();
        }

        public GroupAssetsDeviceModel[] GetDeviceTypesForDevicesinGroup(int groupId)
        {
            return seed.Devices.Where(d => d.GroupId == groupId)
                .Select(d => new { d.DeviceType, d.CredentialType }).Distinct()
                .Select(m => new GroupAssetsDeviceModel { DeviceModel = m.DeviceType, CredentialType = m.CredentialType }).ToArray();
        }

        public DeviceGroupTestResult UpdateGroupDeviceModelCredentials(int groupId, DiagnosticCredentials credentials)
        {
            Group group = FindGroup(groupId);
            if (group == null)
            {
                return Result(OperationStatus.Failure, DeviceGroupErrorCode.GroupNotFound);
            }
            DiagnosticCredentials stored;
            group.Credentials.TryGetValue(credentials.CredentialType, out stored);
            group.Credentials[credentials.CredentialType] = KeepSecrets(stored, credentials);
            return Result(OperationStatus.Success);
        }

        private static CustomerHeaderType EmptyContact()
        {
            return new CustomerHeaderType { primaryContactField = new ContactType(), secondaryContactField = new ContactType(), shippingContactField = new AddressType() };
        }

        public CustomerHeaderType GetContactDetailsForGroup(int groupId)
        {
            Group group = FindGroup(groupId);
            return group == null ? EmptyContact() : group.Contact;
        }

        public DeviceGroupTestResult UpdateGroupContactDetails(int groupId, CustomerHeaderType customer)
        {
            Group group = FindGroup(groupId);
            if (group == null)
            {
                return Result(OperationStatus.Failure, DeviceGroupErrorCode.GroupNotFound);
            }
            group.Contact = customer;
            return Result(OperationStatus.Success);
        }

        // Profile. The contact info is the default group's contact details.
        public OperationStatus UpdateCustomerInfo(CustomerHeaderType customer, out string errorFieldName, out string errorCode)
        {
            var required = new Dictionary<string, string>
            {
                { "CompanyName", customer.companyNameField }, { "CountryCode", customer.countryCodeISOField },
                { "PrimaryFirstName", customer.primaryContactField.firstNameField }, { "PrimaryLastName", customer.primaryContactField.lastNameField },
                { "PrimaryPhone1", customer.primaryContactField.phoneNumber1Field }, { "PrimaryEmail", customer.primaryContactField.emailAddressField }
            };
            errorFieldName = required.Where(f => string.IsNullOrWhiteSpace(f.Value)).Select(f => f.Key).FirstOrDefault();
            errorCode = errorFieldName == null ? null : "REQUIRED";
            if (errorFieldName != null)
            {
                return OperationStatus.InputContainsErrors;
            }
            CustomerHeaderType stored = FindGroup(DefaultGroupId).Contact;
            customer.shippingContactField = customer.shippingContactField ?? stored.shippingContactField;
            KeepContactPreferences(stored.primaryContactField, customer.primaryContactField);
            KeepContactPreferences(stored.secondaryContactField, customer.secondaryContactField);
            FindGroup(DefaultGroupId).Contact = customer;
            seed.RegistrationDone = true;
            return OperationStatus.Successfull;
        }

        private static void KeepContactPreferences(ContactType stored, ContactType given)
        {
            given.preferContactMethodField = given.preferContactMethodField ?? stored.preferContactMethodField;
            given.preferContactTimeframeField = given.preferContactTimeframeField ?? stored.preferContactTimeframeField;
            given.timeZoneField = given.timeZoneField ?? stored.timeZoneField;
        }

        public Preferences GetPreferences() { return seed.Preferences; }

        public OperationStatus UpdatePreferences(Preferences preferences)
        {
            seed.Preferences = preferences;
            return OperationStatus.Successfull;
        }

        public OperationStatus UpdatePreferEmailLanguage(string languageCode)
        {
            if (string.IsNullOrEmpty(languageCode))
            {
                return OperationStatus.Failed;
            }
            seed.Preferences.EmailPreferredLanguage = languageCode;
            return OperationStatus.Successfull;
        }

        public DiagnosticCredentials[] GetCredentials() { return seed.Credentials; }

        /// <summary>A password needs a user name; RemoveCustomCredentials drops the devices' own credentials of that type.</summary>
        public OperationStatus UpdateCredentials(DiagnosticCredentials[] credentials, out string errorFieldName, out string errorCode)
        {
            errorFieldName = errorCode = null;
            foreach (DiagnosticCredentials given in credentials)
            {
                DiagnosticCredentials stored = seed.Credentials.First(c => c.CredentialType == given.CredentialType);
                KeepSecrets(stored, given);
                if (string.IsNullOrEmpty(given.UserName) && !string.IsNullOrEmpty(given.Password))
                {
                    errorFieldName = "UserName";
                    errorCode = "REQUIRED";
                    return OperationStatus.InputContainsErrors;
                }
                seed.Credentials[Array.IndexOf(seed.Credentials, stored)] = given;
                if (given.RemoveCustomCredentials)
                {
                    foreach (SeedDevice device in seed.Devices.Where(d => string.Equals(d.CredentialType.ToString(), given.CredentialType.ToString(), StringComparison.OrdinalIgnoreCase)))
                    {
                        device.Credentials = null;
                    }
                }
            }
            return OperationStatus.Successfull;
        }

        public Proxy GetProxySettings() { return seed.Proxy; }

        public ProxyTestResult UpdateProxySettings(Proxy proxy, out string errorMessage)
        {
            errorMessage = null;
            if (proxy.UseProxySettings)
            {
                errorMessage = string.IsNullOrWhiteSpace(proxy.ServerAddress) ? "ServerAddress"
                    : string.IsNullOrWhiteSpace(proxy.PortNumber) ? "PortNumber"
                    : proxy.UseProxyAuthentication && string.IsNullOrWhiteSpace(proxy.UserName) ? "UserName" : null;
            }
            if (errorMessage != null)
            {
                return new ProxyTestResult { OperationStatus = OperationStatus.InputContainsErrors };
            }
            proxy.Password = proxy.PasswordModified ? proxy.Password : seed.Proxy.Password;
            seed.Proxy = proxy;
            SocketError? error = proxy.UseProxySettings ? Connect(proxy.ServerAddress, proxy.PortNumber) : null;
            if (error != null)
            {
                return new ProxyTestResult
                {
                    OperationStatus = OperationStatus.Failed,
                    ResultCode = error == SocketError.HostNotFound ? ProxyTestResultCode.KO_PROXY_SETTING_NAME_COULD_NOT_BE_RESOLVED : ProxyTestResultCode.KO_PROXY_CONNECTION_TIMEOUT
                };
            }
            return new ProxyTestResult
            {
                OperationStatus = OperationStatus.Successfull,
                ResultCode = proxy.UseProxySettings ? ProxyTestResultCode.OK_PROXY_SETTING_SAVED : ProxyTestResultCode.OK_PROXY_SETTING_REVOKED
            };
        }

        public SystemCredential GetSystemCredentials() { return seed.SystemCredential; }

        /// <summary>Only a DISAdmin of the seed's users is taken as the system credential.</summary>
        public SystemCredentialTestResult UpdateSystemCredentials(SystemCredential credential, bool triggerDeviceInventory)
        {
            UserType type = GetUserType(credential.UserName);
            if (type != UserType.DISAdmin)
            {
                return new SystemCredentialTestResult
                {
                    OperationStatus = OperationStatus.Failed,
                    ResultCode = type == UserType.Unknown ? RestErrorCode.UNAUTHORIZED_USER_LOGIN : RestErrorCode.NONADMIN_LOGIN
                };
            }
            credential.Password = credential.PasswordModified ? credential.Password : seed.SystemCredential.Password;
            seed.SystemCredential = credential;
            return new SystemCredentialTestResult { OperationStatus = OperationStatus.Successfull, ResultCode = RestErrorCode.SUCCESS };
        }

        public SmtpSettings GetSmtpSettings() { return seed.Smtp; }

        /// <summary>Stores the settings, then tries a TCP connection to the server.</summary>
        public SmtpTestResult UpdateSmtpSettings(SmtpSettings settings)
        {
            settings.Password = settings.PasswordModified ? settings.Password : seed.Smtp.Password;
            seed.Smtp = settings;
            SocketError? error = Connect(settings.Domain, settings.Port);
            if (error == null)
            {
                return new SmtpTestResult { OperationStatus = OperationStatus.Successfull, ResultCode = SmtpTestResultCode.OK_TCP_CONNECTION_SUCCEED };
            }
            return new SmtpTestResult
            {
                OperationStatus = OperationStatus.Failed,
                ResultCode = error == SocketError.TimedOut ? SmtpTestResultCode.KO_TCP_CONNECTION_NO_RESPONSE : SmtpTestResultCode.KO_TCP_CONNECTION_FAILED
            };
        }
    }
}
