// The seed file of the PluginService stand-in (seed.xml): its starting state.
using Torritix.Services.PHome.Web.Model.Models;
using Torritix.Services.PHome.Web.Model.PluginService;

namespace Torritix.Services.PHome.PluginService
{
    public class Seed
    {
        public string InstalledVersion { get; set; }
        public string AvailableVersion { get; set; }
        public string ClientId { get; set; }
        public bool RegistrationDone { get; set; }
        public bool FreshInstallation { get; set; }
        /// <summary>Whether the managing console that the devices are read from is installed.</summary>
        public bool ConsoleInstalled { get; set; }
        public SeedUser[] Users { get; set; }
        public SeedDevice[] Devices { get; set; }
        public CaseOverview[] Cases { get; set; }
        public CustomerHeaderType Contact { get; set; }
        public Preferences Preferences { get; set; }
        public DiagnosticCredentials[] Credentials { get; set; }
        public Proxy Proxy { get; set; }
        public SmtpSettings Smtp { get; set; }
        public SystemCredential SystemCredential { get; set; }
        public CloudUIInfo CloudUI { get; set; }
        /// <summary>Where each connectivity test connects to.</summary>
        public SeedEndpoint[] Endpoints { get; set; }
    }

    public class SeedUser
    {
        public string Name { get; set; }
        public UserType Type { get; set; }
    }

    public class SeedDevice : Device
    {
        public CredentialType CredentialType { get; set; }
        public int GroupId { get; set; }
        /// <summary>The device's own credentials; without them the group's for its type apply.</summary>
        public DiagnosticCredentials Credentials { get; set; }
    }

    public class SeedEndpoint
    {
        public NetworkValidationType Test { get; set; }
        public string Host { get; set; }
        public int Port { get; set; }
    }
}
