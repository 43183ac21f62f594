/*
 * Serves the device-group pages and their AJAX calls over one GroupModel instance, the context
 * field, which every action uses. Page actions copy query-string values and model data into
 * ViewBag and return a view. The update, save, delete and device actions build model objects from
 * posted strings, call the matching context method, and turn the returned OperationStatus into a
 * short status string. ManageContacts splits a stored contact timeframe such as "9 AM - 5 PM" into
 * eight ViewBag parts, and UpdateGroupContacts joins the posted parts back into that same format.
 * The JSON device endpoints shorten long service tags before returning rows.
 */
using Torritix.Services.PHome.Localization;
using Torritix.Services.PHome.Web.Model;
using Torritix.Services.PHome.Web.Model.PluginService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Text.RegularExpressions;

namespace Torritix.Services.PHome.Web.Controllers
{
    /// <summary>
    /// This controller handles all operations related to Group Management
    /// </summary>
    public class GroupController : BaseController
    { 
        /// <summary>
        /// Represents the GroupModel object which is responsible for 
        /// handling all the operations related with Group Managament
        /// </summary>
        GroupModel context = new GroupModel();

        /// <summary>
        /// Displays all the groups.
        /// </summary>
        /// <returns></returns>
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Displays all the groups.
        /// </summary>
        /// <returns></returns>
        [RedirectRegistration]
        public ActionResult GroupDetails()
        {
            // The dictionary goes to the view as it is; its keys and values are whatever
            // GroupModel builds for the per-group device counts.
            Dictionary<String, String> deviceGroupData = context.GetJsonStringforGroupDeviceCounts();
            ViewBag.GroupDeviceCount = deviceGroupData;
            return View();
        }

        /// <summary>
        /// Performs the operation of creating group
        /// </summary>
        /// <returns></returns>
        public ActionResult CreateGroup()
        {
            return View();
        }

        /// <summary>
        /// Performs the operation of editing group
        /// </summary>
        /// <returns></returns>
        public ActionResult EditGroup()
        {
            // Request.QueryString returns null for a missing key, so a request without these
            // parameters leaves null values in ViewBag rather than failing here.
            ViewBag.GroupId = Request.QueryString["groupId"];
            ViewBag.GroupName = Request.QueryString["groupName"];
            ViewBag.GroupDescription = Request.QueryString["groupDesc"];
            return View();
        }

        /// <summary>
        /// Performs operations of managing device
        /// </summary>
        /// <returns></returns>
        public ActionResult ManageDevices()
        {
            ViewBag.GroupId = Request.QueryString["groupId"];
            ViewBag.GroupName = Request.QueryString["groupName"];
            return View();
        }

        /// <summary>
        /// Performs operations of managing credentials
        /// </summary>
        /// <returns></returns>
        public ActionResult ManageCredentials()
        {
            // groupId is kept as the raw string for ViewBag and converted only for the model
            // calls. Convert.ToInt32 returns 0 for a missing (null) value and throws
            // FormatException for non-numeric text.
            var groupId =  Request.QueryString["groupId"];

            List<DiagnosticCredentials> distCredentials = context.GetGroupCredentalsForAllDeviceModels(Convert.ToInt32(groupId));
            ViewBag.Credentials = distCredentials;

            var allGroupDeviceTypes = context.GetDeviceTypesForDevicesinGroup(Convert.ToInt32(groupId));
            // The view gets the group's stored credentials, the device types in the group, and the
            // credential types that appear in the stored credentials but in none of those device
            // types.
            var missingCredentialTypes = GetAvailableCredentailTypesFrGroup(distCredentials, allGroupDeviceTypes);

            ViewBag.ExtraCredentials = missingCredentialTypes;
            ViewBag.GroupDevices = allGroupDeviceTypes;
            
            // Get group id
            ViewBag.GroupId = groupId;
            ViewBag.GroupName = Request.QueryString["groupName"];
            
            return View();
        }

        /// <summary>
        /// Returns the set difference of credential type names, credList minus deviceModels,
        /// compared as enum name strings. Except also removes duplicates and keeps first-seen
        /// order. For example, credentials of types A, B, B against device types B give ["A"].
        /// Empty credList gives an empty list, and empty deviceModels gives the distinct credential
        /// types.
        /// </summary>
        private List<string> GetAvailableCredentailTypesFrGroup(IEnumerable<DiagnosticCredentials> credList,
            IEnumerable<GroupAssetsDeviceModel> deviceModels)
        {
            //  Get all credential Types ..

            IEnumerable<string> distCredentials = credList.Select(x => x.CredentialType.ToString());
            IEnumerable<string> allDeviceModelCredentail= deviceModels.Select(x => x.CredentialType.ToString());

            // Except is lazy, so both Select projections run only when ToList enumerates the
            // result.
            var finalSet = distCredentials.Except(allDeviceModelCredentail);

            return finalSet.ToList<string>();
        }

        /// <summary>
        /// Updates the credentials for all device models in the given group
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="credType"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="enablePassword"></param>
        /// <param name="communityString"></param>
        /// <returns></returns>
        public String UpdateGroupDeviceModelCredentials(String groupId, String credType, String userName, String password, String enablePassword, String communityString)
        {
            int id = Convert.ToInt32(groupId);

            DiagnosticCredentials diagnosticCredentials = new DiagnosticCredentials();
            // Enum.Parse is case-sensitive and throws ArgumentException for a name that is not in
            // CredentialType. A numeric string is accepted even if no member has that value.
            diagnosticCredentials.CredentialType = (CredentialType)Enum.Parse(typeof(CredentialType), credType);
            diagnosticCredentials.UserName = userName;
            diagnosticCredentials.Password = password;
            // A value equal to the ten-asterisk mask counts as unchanged, so its Modified flag is
            // false. Any other value, including empty or null, is flagged as modified and sent to
            // the model. The same rule applies to the enable password and the community string
            // below.
            diagnosticCredentials.PasswordModified = password != "**********"; //True if the Password is modified else false
            diagnosticCredentials.PowerConnectEnablePassword = enablePassword;
            diagnosticCredentials.PowerConnectEnablePasswordModified = enablePassword != "**********";//True if the EnablePassword is modified else false
            diagnosticCredentials.CommunityString = communityString;
            diagnosticCredentials.CommunityStringModified = communityString != "**********";//True if the CommunityString is modified else false

            DeviceGroupTestResult result = context.UpdateGroupDeviceModelCredentials(id, diagnosticCredentials);

            string returnValue = string.Empty;

            // The caller gets plain text: "Error" or "Failure" from the enum name, "Success", or
            // "Unknown" for any other status value.
            switch (result.OperationStatus)
            {
                case OperationStatus.Error:
                case OperationStatus.Failure:
                    returnValue = string.Format("{0}", result.OperationStatus.ToString());
                    break;

                case OperationStatus.Success:
                    returnValue = string.Format("Success");
                    break;

                default:
                    returnValue = string.Format("Unknown");
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Performs operations of managing contact details.
        /// </summary>
        /// <returns></returns>
        public ActionResult ManageContacts()
        {
            // isDefault=true forces group 1 whatever groupId says. Otherwise groupId is converted,
            // giving 0 when it is missing and throwing when it is not numeric.
            var groupId = Request.QueryString["isDefault"] == "true" ? 1 : Convert.ToInt32(Request.QueryString["groupId"]);
            CustomerHeaderType contactInfoModel = context.GetContactDetailsForGroup(groupId);

            // The list offers the display names of the time zones on the server machine, in the
            // order GetSystemTimeZones returns them.
            ViewBag.TimeZones = TimeZoneInfo.GetSystemTimeZones().Select(a => a.DisplayName).ToList();
            ViewBag.CustomerInfo = contactInfoModel;
            // Both contacts are read without null checks, so the model must return a
            // CustomerHeaderType whose primary and secondary contacts are set.
            var primaryTimeframe = contactInfoModel.primaryContactField.preferContactTimeframeField;
            var secondaryTimeframe = contactInfoModel.secondaryContactField.preferContactTimeframeField;

            //Initialize the values with empty strings. 
            //If the timeframe is empty, they stay empty indicating nothing is selected.
            string primaryTimeFrom = string.Empty;
            // These eight values stay empty when a timeframe is empty, so the view shows no
            // selection for that contact.
            string primaryMeridianFrom = string.Empty;
            string primaryTimeTo = string.Empty;
            string primaryMeridianTo = string.Empty;
            string secondaryTimeFrom = string.Empty;
            string secondaryMeridianFrom = string.Empty;
            string secondaryTimeTo = string.Empty;
            string secondaryMeridianTo = string.Empty;
            Match primaryMatch, secondaryMatch;
            //The timeframe element is in following format 12 AM - 3 AM 
            string pattern = "([0-9]{1,2}) (AM|PM) - ([0-9]{1,2}) (AM|PM)";
            // The pattern is not anchored, so it finds the first "h AM - h PM" anywhere in the
            // text. For "12 AM - 3 PM", groups 1 to 4 are "12", "AM", "3", "PM". If nothing
            // matches, every Groups[n].Value is an empty string, so the fields stay empty and no
            // exception is thrown.
            if (!string.IsNullOrEmpty(primaryTimeframe))
            {
                //Regex searches for the string 12 AM - 3 AM and splits it up based on the pattern with AM and PM or numbers.
                primaryMatch = Regex.Match(primaryTimeframe, pattern);
                primaryTimeFrom = primaryMatch.Groups[1].Value;
                primaryMeridianFrom = primaryMatch.Groups[2].Value;
                primaryTimeTo = primaryMatch.Groups[3].Value;
                primaryMeridianTo = primaryMatch.Groups[4].Value;
                    
            }
            if (!string.IsNullOrEmpty(secondaryTimeframe))
            {
                // The secondary timeframe is parsed the same way, with the same empty result when
                // it does not match.
                secondaryMatch = Regex.Match(secondaryTimeframe, pattern);
                secondaryTimeFrom = secondaryMatch.Groups[1].Value;
                secondaryMeridianFrom = secondaryMatch.Groups[2].Value;
                secondaryTimeTo = secondaryMatch.Groups[3].Value;
                secondaryMeridianTo = secondaryMatch.Groups[4].Value;
            }

            ViewBag.PrimaryContactTimeFrom = primaryTimeFrom;
            ViewBag.PrimaryMeridianFrom = primaryMeridianFrom;
            ViewBag.PrimaryContactTimeTo = primaryTimeTo;
            ViewBag.PrimaryMeridianTo = primaryMeridianTo;
            ViewBag.SecondaryContactTimeFrom = secondaryTimeFrom;
            ViewBag.SecondaryMeridianFrom = secondaryMeridianFrom;
            ViewBag.SecondaryContactTimeTo = secondaryTimeTo;
            ViewBag.SecondaryMeridianTo = secondaryMeridianTo;
            ViewBag.CountryList = UIHelper.GetLocalizedAllCountries();
            // GroupId and GroupName come straight from the query string, so with isDefault=true
            // the view gets the query value, not the 1 used for the lookup above.
            ViewBag.GroupId = Request.QueryString["groupId"];
            ViewBag.GroupName = Request.QueryString["groupName"];
            return View();
        }

        /// <summary>
        /// updates the contact details
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public String UpdateGroupContacts(string companyName, string groupId, string primaryFirstName, string primaryLastName, string secondaryFirstName, string secondaryLastName, string primaryPhone1, string secondaryPhone1, string primaryPhone2, string secondaryPhone2, string primaryEmail, string secondaryEmail, string primaryContactMethod, string secondaryContactMethod, string primaryContactTimeFrom, string secondaryContactTimeFrom, string primaryMeridianFrom, string secondaryMeridianFrom, string primaryContactTimeTo, string secondaryContactTimeTo, string primaryMeridianTo, string secondaryMeridianTo, string primaryTimezone, string secondaryTimezone, string address1, string address2, string address3, string city, string country, string state, string zipcode)
        {
            // Every string argument except groupId is trimmed without a null check, so each must
            // be non-null; a missing form field makes Trim throw NullReferenceException.
            int id = Convert.ToInt32(groupId);
            // Each timeframe is rebuilt in the format ManageContacts parses: "9", "AM", "5", "PM"
            // become "9 AM - 5 PM". An empty From time stores an empty timeframe and ignores the
            // other three parts. When From is set, the meridian and To parts must be non-null.
            CustomerHeaderType customer = new CustomerHeaderType
            {
                companyNameField = companyName.Trim(),
                primaryContactField = new ContactType()
                {
                    firstNameField = primaryFirstName.Trim(),
                    lastNameField = primaryLastName.Trim(),
                    phoneNumber1Field = primaryPhone1.Trim(),
                    phoneNumber2Field = primaryPhone2.Trim(),
                    emailAddressField = primaryEmail.Trim(),
                    preferContactMethodField = primaryContactMethod.Trim(),
                    preferContactTimeframeField = String.IsNullOrEmpty(primaryContactTimeFrom) ? string.Empty : primaryContactTimeFrom.Trim() + " " + primaryMeridianFrom.Trim() + " - " + primaryContactTimeTo.Trim() + " " + primaryMeridianTo.Trim(),
                    timeZoneField = primaryTimezone.Trim()
                },
                secondaryContactField = new ContactType()
                {
                    firstNameField = secondaryFirstName.Trim(),
                    lastNameField = secondaryLastName.Trim(),
                    phoneNumber1Field = secondaryPhone1.Trim(),
                    phoneNumber2Field = secondaryPhone2.Trim(),
                    emailAddressField = secondaryEmail.Trim(),
                    preferContactMethodField = secondaryContactMethod.Trim(),
                    preferContactTimeframeField = String.IsNullOrEmpty(secondaryContactTimeFrom) ? string.Empty : secondaryContactTimeFrom.Trim() + " " + secondaryMeridianFrom.Trim() + " - " + secondaryContactTimeTo.Trim() + " " + secondaryMeridianTo.Trim(),
                    timeZoneField = secondaryTimezone.Trim()
                },
                shippingContactField = new AddressType()
                {
                    addressLine1Field = address1.Trim(),
                    addressLine2Field = address2.Trim(),
                    addressLine3Field = address3.Trim(),
                    cityField = city.Trim(),
                    countryField = country.Trim(),
                    stateField = state.Trim(),
                    zipField = zipcode.Trim()
                }
            };
            // The status mapping matches the credential update: Error or Failure by name,
            // "Success", otherwise "Unknown".
            DeviceGroupTestResult result = context.UpdateGroupContactDetails(id, customer);

            string returnValue = string.Empty;

            switch (result.OperationStatus)
            {
                case OperationStatus.Error:
                case OperationStatus.Failure:
                    returnValue = string.Format("{0}", result.OperationStatus.ToString());
                    break;

                case OperationStatus.Success:
                    returnValue = string.Format("Success");
                    break;

                default:
                    returnValue = string.Format("Unknown");
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Gets all the group details as a Json object.
        /// </summary>
        /// <returns></returns>
        public JsonResult GetAllGroupDetails()
        {
            // rows holds the group collection and results its count. Count() may enumerate the
            // collection again if it is not a materialized list. AllowGet lets this JSON be
            // returned to GET requests, which MVC refuses by default.
            var groups = context.Groups;
            return Json(new
            {
                rows = groups,
                results = groups.Count()
            }, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Saves group details to DB.
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        public String SaveGroupDetails(String groupName, String description)
        {
            // Both values are trimmed before saving, so a null name or description throws here
            // before the model is called.
            DeviceGroupTestResult result = context.SaveGroupDetails(groupName.Trim(), description.Trim());
            string returnValue = string.Empty;

            switch (result.OperationStatus)
            {
                case OperationStatus.Failure:
                    // Only the GroupIsValid result code adds a localized message after a pipe,
                    // giving "Failure|<message>". Other failure codes return just "Failure". Error
                    // is not handled in this switch, so it falls through to "Unknown".
                    if (result.ResultCode == DeviceGroupErrorCode.GroupIsValid)
                    {
                        string returnMessageFormat = UIHelper.GetLocalizedDeviceGroupingMessages(result.ResultCode);
                        returnValue = string.Format("{0}|{1}", result.OperationStatus.ToString(), returnMessageFormat);
                    }
                    else
                    {
                        returnValue = string.Format("{0}", result.OperationStatus.ToString());
                    }

                    break;

                case OperationStatus.Success:
                    returnValue = string.Format("Success");
                    break;

                default:
                    returnValue = string.Format("Unknown");
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Updates the group details in DB.
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="groupName"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        public String UpdateGroupDetails(String groupId, String groupName, String description)
        {           
            int id = Convert.ToInt32(groupId);
            // Unlike SaveGroupDetails, the name and description reach the model untrimmed and may
            // be null.
            DeviceGroupTestResult result = context.UpdateGroupDetails(id, groupName, description);

            
            string returnValue = string.Empty;

            switch (result.OperationStatus)
            {
                case OperationStatus.Failure:
                    // The same mapping as SaveGroupDetails: "Failure|<message>" only for
                    // GroupIsValid, plain "Failure" otherwise, and "Unknown" for Error.
                    if (result.ResultCode == DeviceGroupErrorCode.GroupIsValid)
                    {
                        string returnMessageFormat = UIHelper.GetLocalizedDeviceGroupingMessages(result.ResultCode);
                        returnValue = string.Format("{0}|{1}",result.OperationStatus.ToString(), returnMessageFormat);
                    }
                    else
                    {
                        returnValue = string.Format("{0}", result.OperationStatus.ToString());
                    }

                    break;

                case OperationStatus.Success:
                    returnValue = string.Format("Success");
                    break;

                default:
                    returnValue = string.Format("Unknown");
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Deletes the specified group.
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public String DeleteGroup(String groupId)
        {
            int id = Convert.ToInt32(groupId);
            // A non-numeric groupId throws in the conversion above before the model is called; a
            // null one becomes 0.
            DeviceGroupTestResult result = context.DeleteGroup(id);

            string returnValue = string.Empty;

            // The same status mapping as the other update actions, with Error and Failure both
            // returned by name.
            switch (result.OperationStatus)
            {
                case OperationStatus.Error:
                case OperationStatus.Failure:
                    returnValue = string.Format("{0}", result.OperationStatus.ToString());
                    break;

                case OperationStatus.Success:
                    returnValue = string.Format("Success");
                    break;

                default:
                    returnValue = string.Format("Unknown");
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Gets all the ungrouped SyncedDevices details.
        /// </summary>
        /// <returns></returns>
        public JsonResult GetUngroupedDevices()
        {
            // The fixed id 1 is the same group id ManageContacts uses when isDefault is true.
            int groupId = 1;
            DeviceList deviceList = context.GetUngroupedDevices(groupId);

            foreach (Device device in deviceList.Devices)
            {
                // Tags longer than seven characters are cut at the first hyphen: "ABC1234-01"
                // becomes "ABC1234". A long tag with no hyphen comes back whole from Split and
                // stays unchanged. Tags of seven characters or fewer are kept even if they contain
                // a hyphen. The Device objects are changed in place before they are serialized.
                if (device.ServiceTag != null && device.ServiceTag.Length > 7) //7 is the max no of character allowed without '-'
                {
                    char[] splitChar = { '-' };
                    string[] temp = device.ServiceTag.Split(splitChar);
                    device.ServiceTag = temp[0];
                }
            }
            return Json(new
            {
                rows = deviceList.Devices
            }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Gets all the grouped SyncedDevices details.
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public JsonResult GetGroupedDevices(int groupId)
        {
            // Uses the same service-tag shortening as GetUngroupedDevices, applied to the devices
            // of the given group.
            DeviceList deviceList = context.GetGroupedDevices(groupId);
            
            foreach (Device device in deviceList.Devices)
            {
                if (device.ServiceTag != null && device.ServiceTag.Length > 7) //7 is the max no of character allowed without '-'
                {
                    char[] splitChar = { '-' };
                    string[] temp = device.ServiceTag.Split(splitChar);
                    device.ServiceTag = temp[0];
                }
            }
            return Json(new
            {
                rows = deviceList.Devices
            }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Performs operations of managing SyncedDevices to a group.
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="rightGridData"></param>
        /// <param name="leftGridData"></param>
        /// <returns></returns>
        public String ManageDevicesForGroup(int groupId, String rightGridData, String leftGridData)
        {
            // Each grid arrives as one pipe-joined string. An empty string gives a list with one
            // empty entry, not an empty list, and a null string throws.
            List<string> gridLeftData = leftGridData.Split('|').ToList<string>();
            List<string> gridRightData = rightGridData.Split('|').ToList<string>();
            // groupId is already an int, so this conversion returns the same value.
            int id = Convert.ToInt32(groupId);
            // The right-grid list comes before the left-grid list, in the same order as this
            // action's parameters, and the status is mapped like the other update actions.
            DeviceGroupTestResult result = context.ManageDevicesForGroup(id, gridRightData, gridLeftData);

            string returnValue = string.Empty;

            switch (result.OperationStatus)
            {
                case OperationStatus.Error:
                case OperationStatus.Failure:
                    returnValue = string.Format("{0}", result.OperationStatus.ToString());
                    break;

                case OperationStatus.Success:
                    returnValue = string.Format("Success");
                    break;

                default:
                    returnValue = string.Format("Unknown");
                    break;
            }

            return returnValue;
        }
    }
}
