/*
 * Forwards device operations to the shared service client and adds two local steps: it turns the
 * group list into a name-to-count dictionary, and it pages the full device list in memory. The
 * other methods pass their arguments through unchanged. The ref message strings of
 * UpdateDeviceCredential come back holding the service's values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torritix.Services.PHome.Web.Model.PluginService;

namespace Torritix.Services.PHome.Web.Model
{
    public class DeviceModel
    {
        public bool IsRegistrationSetupRequired()
        {
            return LocalizationModel.Service.IsRegistrationSetupRequired();
        }

        /// <summary>
        /// Group name to the number of devices in that group.
        /// </summary>
        public Dictionary<String, String> GetJsonStringforGroupDeviceCounts()
        {
            // Counts become strings, so a group with 12 devices maps to "12". A repeated group
            // name makes ToDictionary throw ArgumentException.
            return LocalizationModel.Service.GetAllGroups().ToDictionary(g => g.GroupName, g => g.DeviceCount.ToString());
        }

        /// <summary>
        /// One page of the devices: skip and take select it; count is the number of all devices.
        /// </summary>
        public DeviceList GetProcessedDevices(int skip, int take, int page, int pageSize, out int count)
        {
            // The whole device list is fetched on every call and cut here, so the cost of a page
            // grows with the total number of devices.
            DeviceList all = LocalizationModel.Service.GetAllDevices();
            count = all.Devices.Count;
            // With 45 devices, skip 20 and take 10 return devices 21 to 30, and count is 45. A
            // skip past the end gives an empty page, while count still gives the total.
            return new DeviceList { Devices = all.Devices.Skip(skip).Take(take).ToList() };
        }

        public DiagnosticCredentials GetDeviceDetails(string serviceTag)
        {
            return LocalizationModel.Service.GetDeviceDetails(serviceTag);
        }

        public Dictionary<string, string> ExecuteRunDiagnosticsJob(string serviceTag)
        {
            return LocalizationModel.Service.ExecuteRunDiagnosticsJob(serviceTag);
        }

        public Dictionary<string, string> GetCollectionStatus(string serviceTags)
        {
            return LocalizationModel.Service.GetCollectionStatus(serviceTags);
        }

        public bool GetReminderCurrentStatus()
        {
            return LocalizationModel.Service.GetReminderCurrentStatus();
        }

        public OperationStatus UpdateReminderCurrentStatus(bool showReminder)
        {
            return LocalizationModel.Service.UpdateReminderCurrentStatus(showReminder);
        }

        public OperationStatus UpdateDeviceCredential(DiagnosticCredentials credential, string serviceTag, ref string failedMessages, ref string successMessages)
        {
            // failedMessages and successMessages go to the service and return with its reply, so
            // the caller's variables are overwritten.
            return LocalizationModel.Service.UpdateDeviceCredential(credential, serviceTag, ref failedMessages, ref successMessages);
        }

        public OperationStatus ResetDeviceCredential(string serviceTag)
        {
            return LocalizationModel.Service.ResetDeviceCredential(serviceTag);
        }
    }
}
