/*
 * Forwards group operations to the shared service client. It turns List arguments into the arrays
 * the contract takes, and turns the returned credential array into a List. Groups and every method
 * call the service afresh each time, so nothing here is cached. The group-count dictionary is
 * built by an owned DeviceModel, so both models give the same result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torritix.Services.PHome.Web.Model.PluginService;

namespace Torritix.Services.PHome.Web.Model
{
    public class GroupModel
    {
        /// <summary>
        /// Held only to reuse DeviceModel's dictionary building; it keeps no state between calls.
        /// </summary>
        private DeviceModel deviceModel = new DeviceModel();

        public IEnumerable<DeviceGroup> Groups
        {
            // Each read makes a new service call, so two reads can differ if groups change in
            // between.
            get { return LocalizationModel.Service.GetAllGroups(); }
        }

        public Dictionary<String, String> GetJsonStringforGroupDeviceCounts()
        {
            return deviceModel.GetJsonStringforGroupDeviceCounts();
        }

        public DeviceGroupTestResult SaveGroupDetails(string groupName, string description)
        {
            return LocalizationModel.Service.SaveGroupDetails(groupName, description);
        }

        public DeviceGroupTestResult UpdateGroupDetails(int groupId, string groupName, string description)
        {
            return LocalizationModel.Service.UpdateGroupDetails(groupId, groupName, description);
        }

        public DeviceGroupTestResult DeleteGroup(int groupId)
        {
            return LocalizationModel.Service.DeleteGroup(groupId);
        }

        /// <summary>
        /// The devices of the default group, which holds every device that no other group has.
        /// </summary>
        public DeviceList GetUngroupedDevices(int groupId)
        {
            // Makes the same service call as GetGroupedDevices; the devices returned are those of
            // the groupId passed in.
            return LocalizationModel.Service.GetGroupedDevices(groupId);
        }

        public DeviceList GetGroupedDevices(int groupId)
        {
            return LocalizationModel.Service.GetGroupedDevices(groupId);
        }

        public DeviceGroupTestResult ManageDevicesForGroup(int groupId, List<string> groupTags, List<string> defaultGroupTags)
        {
            // Both lists are copied into arrays. A null list throws NullReferenceException before
            // the service is called.
            return LocalizationModel.Service.ManageDevicesForGroup(groupId, groupTags.ToArray(), defaultGroupTags.ToArray());
        }

        public List<DiagnosticCredentials> GetGroupCredentalsForAllDeviceModels(int groupId)
        {
            // ToList copies the returned array into a new list, so callers can add or remove
            // entries without touching the reply.
            return LocalizationModel.Service.GetGroupCredentials(groupId).ToList();
        }

        public IEnumerable<GroupAssetsDeviceModel> GetDeviceTypesForDevicesinGroup(int groupId)
        {
            return LocalizationModel.Service.GetDeviceTypesForDevicesinGroup(groupId);
        }

        public DeviceGroupTestResult UpdateGroupDeviceModelCredentials(int groupId, DiagnosticCredentials credentials)
        {
            return LocalizationModel.Service.UpdateGroupDeviceModelCredentials(groupId, credentials);
        }

        public CustomerHeaderType GetContactDetailsForGroup(int groupId)
        {
            return LocalizationModel.Service.GetContactDetailsForGroup(groupId);
        }

        public DeviceGroupTestResult UpdateGroupContactDetails(int groupId, CustomerHeaderType customer)
        {
            return LocalizationModel.Service.UpdateGroupContactDetails(groupId, customer);
        }
    }
}
