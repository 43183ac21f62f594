using System;
using System.Globalization;
using Microsoft.Win32;
using Torritix.Services.PHome.Common.Enums;
using Torritix.Services.PHome.Web.Model.PluginService;

namespace Torritix.Services.PHome.Web.Model
{
    public class LocalizationModel
    {
        /// <summary>
        /// The HKLM key that holds the values of RegistryEntry, written by the product's setup.
        /// </summary>
        public const string RegistryKeyPath = @"SOFTWARE\Torritix\PHome";

        private static PluginServiceClient client;

        /// <summary>
        /// The one client that all models share; made when first used.
        /// </summary>
        internal static IPluginService Service
        {
            get
            {
                if (client == null)
                {
                    client = new PluginServiceClient();
                }
                return client.Service;
            }
        }

        public bool MaintenenceMode
        {
            get { return Service.GetPreferences().MaintenenceMode; }
        }

        public string GetValueFromRegistry(RegistryEntry entry)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryKeyPath))
            {
                return key == null ? null : key.GetValue(entry.ToString()) as string;
            }
        }

        /// <summary>
        /// Reads the UI language from the registry, so it works while the service is down.
        /// </summary>
        public CultureInfo GetPHomeUICulture()
        {
            string language = GetValueFromRegistry(RegistryEntry.UILanguage);
            return string.IsNullOrEmpty(language) ? CultureInfo.InvariantCulture : new CultureInfo(language);
        }

        public void ResetConnection()
        {
            if (client != null)
            {
                client.Abort();
            }
            client = new PluginServiceClient();
        }

        public bool IsRegistrationSetupRequired()
        {
            return Service.IsRegistrationSetupRequired();
        }

        public string GetPHomeVersion()
        {
            return Service.GetPHomeVersion();
        }

        public string GetPHomeClientID()
        {
            return Service.GetPHomeClientID();
        }

        public bool GetTorritixUpdateSoftware()
        {
            return Service.IsUpdateAvailable();
        }

        public void TriggerAutoUpdate()
        {
            Service.TriggerAutoUpdate();
        }
    }
}
