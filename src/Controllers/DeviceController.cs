/*
 * Serves the device list page and the actions behind it: paged device data, localized validation
 * messages, diagnostic job runs, collection status polling and credential editing. All data comes
 * from a DeviceModel field, and the actions localize codes through UIHelper. Results go back
 * either as JSON or as strings delimited by pipes and hashes, such as "Success|a#b#c", or as a
 * bare status word. A device with a node is addressed as "ServiceTag-NodeId": GetAllDeviceDetails
 * splits that form apart for display, while ExecuteRunDiagnosticsJob and EditCredential join the
 * parts again before calling the model. Secrets go out masked as ten asterisks, and
 * UpdateDeviceCredential flags a secret as modified only when it differs from that mask.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using Torritix.Services.PHome.Localization;
using Torritix.Services.PHome.Localization.Types;
using Torritix.Services.PHome.Localization.UI;
using Torritix.Services.PHome.Web.Model;
using Torritix.Services.PHome.Web.Model.PluginService;

namespace Torritix.Services.PHome.Web.Controllers
{
    /// <summary>
    /// Both filters apply to every action in the class; admin-only actions add DISAdminAuthorize on
    /// top.
    /// </summary>
    [RedirectRegistration]
    [CompressFilter]
    public class DeviceController : BaseController
    {
        private DeviceModel context = new DeviceModel();
        // GET: /Device/
       

        public ActionResult Index()
        {
            // The bare controller URL has no page of its own and always forwards to Devices.
            return RedirectToAction("Devices");
        }
       


        public ActionResult Devices()
        {
            DevicePageInfo pageInfo = new DevicePageInfo() { UIPage = UIPages.Device };
            ViewBag.IsGoupingReq = true;
            // The group counts from the model reach the view through ViewBag, alongside the
            // grouping flag.
            var dict = context.GetJsonStringforGroupDeviceCounts();
            ViewBag.GroupDeviceCount = dict;
            SetPageInfor(pageInfo);
            return View();
        }

        /// <summary>
        /// Gets all device details.
        /// </summary>
        /// <param name="skip">The skip.</param>
        /// <param name="take">The take.</param>
        /// <param name="page">The page.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <returns></returns>
        public JsonResult GetAllDeviceDetails(int skip, int take,int page,int pageSize)
        {



            int count;
            // count is filled by the model and sent as rowCount, separately from the devices in
            // this page.
            DeviceList deviceList = context.GetProcessedDevices(skip, take,page, pageSize,out count);
            foreach (var device in deviceList.Devices)
            {
                device.StatusMsg = UIHelper.GetLocalizedDeviceValidationMessages(device.DiagnosticErrorCode);
                // Devices whose collection status is "Error" are filtered under the generic error
                // text rather than their specific validation message.
                device.FilterStatusMsg = device.CollectionStatus == "Error" ? ProgressDetails.ERROR : device.StatusMsg;
				
				// split service tag and node Id
				   if (device.ServiceTag != null && device.ServiceTag.Length > 7)
                    {
                        char[] delimiter = { '-' };
                        string[] split = device.ServiceTag.Split(delimiter);
                        device.ServiceTag = split[0];
                        if (split.Length > 1)
                        {
                            device.NodeId = split[1];
                        }
                    }

            
           
            }
            JsonResult result = Json(new { rows = deviceList, rowCount = count }, 
                 JsonRequestBehavior.AllowGet);
            ViewBag.IsGoupingReq = true;
           
            return result;
        }

        /// <summary>
        ///  Gets the localized device validation messages.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <param name="deviceName">Name of the device.</param>
        /// <returns></returns>
        public string GetLocalizedDeviceValidationMessages(string code,string deviceName)
        {
            // The message is looked up with the full code, before any prefix is removed below.
            string result = UIHelper.GetLocalizedDeviceValidationMessages(code);
            // Codes starting with D1000 or L2000 lose their first letter in the displayed text
            // only, so "D10005" is shown as "10005".
            if ((code.StartsWith("D1000"))||(code.StartsWith("L2000")))
            {
                code = code.Substring(1, code.Length - 1);
            }
            result = result+ "<br/><br/>"+ProgressDetails.ERRORCODE+" : " + HttpUtility.HtmlEncode(code); 
            // The code and device name are HTML-encoded because the result is returned as markup
            // with br breaks; the "<device name>" placeholder in the localized text is replaced by
            // the encoded name.
            return result.Replace("<device name>", HttpUtility.HtmlEncode(deviceName));
        }

        /// <summary>
        /// Gets the device details.
        /// </summary>
        /// <param name="deviceServiceTag">The device service tag.</param>
        /// <returns></returns>
        /// 
        [DISAdminAuthorize]
        public string GetDeviceDetails(string deviceServiceTag)
        {
            
            DiagnosticCredentials credentials = context.GetDeviceDetails(deviceServiceTag);

            // Credential types that the switch does not handle keep this error reply.
            string res = "Error|There some problem getting the details.";

            switch (credentials.CredentialType)
            {
                case CredentialType.WINDOWS:
                case CredentialType.IDRAC_LOCAL:
                case CredentialType.WEBSERVER:
                case CredentialType.POWEREVAULT_ARRAY:
                case CredentialType.LINUX:
                    res = string.Format("Success|{0}#{1}#{2}#{3}", credentials.DeviceType,credentials.CredentialType,
                        credentials.UserName.Replace("\\", "\\\\"), MaskSecret(credentials.Password));
                    break;
                case CredentialType.IDRAC_NATIVE:
                    res = string.Format("Success|{0}#{1}#{2}#{3}#{4}", credentials.DeviceType, credentials.CredentialType, 
                        credentials.UserName.Replace("\\", "\\\\"), MaskSecret(credentials.Password), MaskSecret(credentials.CommunityString));
                    break;
                case CredentialType.SENSEONLY_DEVICE:
                    res = string.Format("Success|{0}#{1}#{2}#{3}#{4}", credentials.DeviceType, credentials.CredentialType, 
                        credentials.UserName.Replace("\\", "\\\\"), MaskSecret(credentials.Password), MaskSecret(credentials.CommunityString));
                    break;
                case CredentialType.POWERCONNECT_SWITCH:
                    res = string.Format("Success|{0}#{1}#{2}#{3}#{4}", credentials.DeviceType, credentials.CredentialType,
                        credentials.UserName.Replace("\\", "\\\\"), MaskSecret(credentials.Password), MaskSecret(credentials.PowerConnectEnablePassword));
                    break;
                case CredentialType.GENERIC_DEVICE:
                    // Generic devices reply with the device type and credential type only, with no
                    // user name or secrets.
                    res = string.Format("Success|{0}#{1}", credentials.DeviceType, credentials.CredentialType );
                    break;
            }

            return res;

        }

        /// <summary>
        /// Null or empty values pass through unchanged, so the client can tell an unset secret from
        /// a set one; any other value becomes the same ten asterisks that UpdateDeviceCredential
        /// compares against.
        /// </summary>
        private static string MaskSecret(string value)
        {
            return string.IsNullOrEmpty(value) ? value : "**********";
        }


        /// <summary>
        /// Executes the run diagnostics job.
        /// </summary>
        /// <param name="deviceServiceTag">The device service tag.</param>
        /// <param name="nodeId">The node id.</param>
        /// <returns></returns>
        [DISAdminAuthorize]
        public string ExecuteRunDiagnosticsJob(string deviceServiceTag,string nodeId)
        {
            // The literal strings "undefined" and "null" count as no node, just like an empty
            // value; otherwise tag "ABC1234" with node "2" becomes "ABC1234-2".
            if (!(string.IsNullOrEmpty(nodeId)) && (nodeId != "undefined") && (nodeId != "null"))
            {
                    deviceServiceTag = deviceServiceTag + "-" + nodeId;
            }

            try
            {
                Dictionary<string, string> res = context.ExecuteRunDiagnosticsJob(deviceServiceTag);
                // The model's result is keyed by the joined tag, and the reply is
                // Success|tag#status#localized status. A missing key or any model failure lands in
                // the catch and yields "Error".
                return string.Format("Success|{0}#{1}#{2}", deviceServiceTag, res[deviceServiceTag], UIHelper.GetLocalizedProgressDetail(res[deviceServiceTag])); ;
            }
            catch
            {
                return "Error";
            }
        }

        /// <summary>
        /// Gets the collection status for a series of devices.
        /// </summary>
        /// <param name="serviceTags">comma separated values of service tags</param>
        /// <returns>Success|ServiceTag#Status#LocalizedProgressDetail|...</returns>
        [DISAdminAuthorize]
        [HttpPost]
        public string GetCollectionStatus(string serviceTags)
        {
            try
            {

                StringBuilder response = new StringBuilder(string.Empty);
                response.Append("Success|");
                // serviceTags is passed to the model as received, still comma-separated.
                Dictionary<string, string> responseMap = context.GetCollectionStatus(serviceTags);
                foreach (KeyValuePair<string, string> entry in responseMap)
                {
                    response.AppendFormat("{0}#{1}#{2}|", entry.Key, entry.Value, UIHelper.GetLocalizedProgressDetail(entry.Value));
                }
                // Drops the trailing '|' after the last entry; with no entries it removes the one
                // after "Success", giving just "Success".
                response.Remove((response.Length - 1), 1);
                return response.ToString();
            }
            catch
            {
                return "Error";
            }
        }

        /// <summary>
        /// Edit Credential page.
        /// </summary>
        /// <returns>View name</returns>
        [DISAdminAuthorize]
        public ActionResult EditCredential()
        {
            string serviceTag = Request.QueryString["ServiceTag"];
            ViewBag.SelServiceTag = serviceTag;
            ViewBag.SelDeviceName = Request.QueryString["DeviceName"];
            ViewBag.ShowEditCredentialReminder = context.GetReminderCurrentStatus();
            string nodeid= Request.QueryString["NodeId"];
            if (!(string.IsNullOrEmpty(nodeid)) && (nodeid != "undefined") && (nodeid != "null"))
            {
                serviceTag += "-" + nodeid;
                ViewBag.SelServiceTag = serviceTag;
            }
            // The view gets the same masked Success|... string that GetDeviceDetails returns,
            // built for the joined service tag.
            ViewBag.DeviceDetails = GetDeviceDetails(serviceTag);
            return View();
        }
        

        /// <summary>
        /// Update Device Credential.
        /// </summary>
        /// <returns>String to identify operation status</returns>
        [DISAdminAuthorize]
        [HttpPost]
        public string UpdateDeviceCredential()
        {
            string buwString = Request.Form["CredentialType"];

            CredentialType credentialType;

            // If the posted type does not parse, credentialType keeps the enum's default value and
            // the update still proceeds with it.
            Enum.TryParse(buwString, out credentialType);

            DiagnosticCredentials Credential = new DiagnosticCredentials
            {
                CredentialType = credentialType,
                UserName = Request.Form["UserName"],
                Password = Request.Form["Password"],
                PasswordModified = Request.Form["Password"] != "**********" ? true : false,
                PowerConnectEnablePassword = Request.Form["EnablePassword"],
                PowerConnectEnablePasswordModified = Request.Form["EnablePassword"] != "**********" ? true : false,
                CommunityString = Request.Form["CommunityString"],
                CommunityStringModified = Request.Form["CommunityString"] != "**********" ? true : false
            };
            string ServiceTag = Request.Form["ServiceTag"];
            string successMessages = string.Empty;
            string failedMessages = string.Empty;

            // The model fills failedMessages and successMessages by reference; they are returned
            // only in the job-already-running case.
            OperationStatus UpdateDeviceCredentialStatus = context.UpdateDeviceCredential(Credential, ServiceTag, ref failedMessages, ref successMessages);

            switch (UpdateDeviceCredentialStatus)
            {
                case OperationStatus.Unknown:
                    return "Unknown";
                case OperationStatus.Error:
                case OperationStatus.INALID_INPUT:
                    return "Failed";
                case OperationStatus.DiagnosticJobAlreadyRunning:
                    // Returns the status name followed by the failed and success messages,
                    // separated by '|'.
                    return string.Format("{0}|{1}|{2}", UpdateDeviceCredentialStatus, failedMessages, successMessages);

                default:
                    // The reminder setting is saved only after the credential update passes the
                    // cases above; a form value of "1" turns it on, and anything else turns it
                    // off.
                    OperationStatus UpdateReminderCurrentStatus = context.UpdateReminderCurrentStatus((Request.Form["ShowEditCredentialReminder"] == "1" ? true : false));
                    switch (UpdateReminderCurrentStatus)
                    {
                        case OperationStatus.Unknown:
                            return "Unknown";
                        case OperationStatus.Error:
                            return "Failed";
                        default:
                            return "Success";
                    }



            }
                 
        }

        /// <summary>
        /// Reset Device Credential.
        /// </summary>
        /// <returns>String to identify operation status</returns>
        /// 

        [DISAdminAuthorize]
        [HttpPost]
        public string ResetDeviceCredential()
        {
            string ServiceTag = Request.Form["ServiceTag"];

            OperationStatus ResetDeviceCredentialStatus = context.ResetDeviceCredential(ServiceTag);

            switch (ResetDeviceCredentialStatus)
            {
                case OperationStatus.Unknown:
                    return "Unknown";
                case OperationStatus.Error:
                    return "Failed";
                default:
                    // As with updates, the reminder setting is saved only when the reset did not
                    // report Unknown or Error.
                    OperationStatus UpdateReminderCurrentStatus = context.UpdateReminderCurrentStatus((Request.Form["ShowEditCredentialReminder"] == "1" ? true : false));
                    switch (UpdateReminderCurrentStatus)
                    {
                        case OperationStatus.Unknown:
                            return "Unknown";
                        case OperationStatus.Error:
                            return "Failed";
                        default:
                            return "Success";
                    }



            }
        }

      
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releasing the model reference and suppressing finalization happen only on
                // explicit disposal; the base controller is disposed either way.
                context = null;
                GC.SuppressFinalize(this);
            }
            base.Dispose(disposing);
        }

    }

    
}
