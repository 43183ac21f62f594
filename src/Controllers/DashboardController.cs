/*
 * Serves the network connectivity test page and the calls it makes. Each action asks a
 * DashboardModel field for data, then shapes it. Reports and REST connectivity errors go out as
 * JSON with rows and rowCount, and error codes become localized text through UIHelper. Test runs
 * map comma-separated client names to NetworkValidationType values and report the resulting
 * OperationStatus as a plain word.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Torritix.Services.PHome.Console.Common;
using Torritix.Services.PHome.Web.Model;
using Torritix.Services.PHome.Web.Model.PluginService;
using System.Web.Mvc;
using System.Web;

namespace Torritix.Services.PHome.Web.Controllers
{
    /// <summary>
    /// Contains property of controller.
    /// </summary>
    [RedirectRegistration]
    public class  DashboardController : BaseController
    { 
        private Torritix.Services.PHome.Web.Model.DashboardModel context = new Torritix.Services.PHome.Web.Model.DashboardModel();
        /// <summary>
        /// Redirects to the dashboard.
        /// </summary>
        /// <returns>Redirect result</returns>
        [HttpPost]
        public ActionResult SetLanguage()
        {
         
           // Nothing is read from the posted form here; the post only sends the browser back to
           // the DashBoard action.
           return RedirectToAction("DashBoard");
                
           
        }
        public ActionResult TestReport()
        {
            // UIPage marks the request as the test report page; both section names are left empty.
            SetPageInfor(new PageInfo() { UIPage = UIPages.TestReport, MainSectionName = string.Empty, SubSectionName = string.Empty });
            return View();
        }


        /// <summary>
        /// Get Localized Connectivity Messages
        /// </summary>
        /// <returns></returns>
        public JsonResult GetLocalizedNetworkErrorDetails(string str)
        {
            var json = new JsonResult();
            var localized = UIHelper.GetLocalizedNetworkErrorDetails(str);

            // The text is wrapped in an object so the client reads it as the localized property;
            // AllowGet lets a GET request receive the JSON.
            json = Json(new { localized = localized }, JsonRequestBehavior.AllowGet);
            return json;
        }

        /// <summary>
        /// Get Test Connectivity Report
        /// </summary>
        /// <returns></returns>
        public JsonResult GetTestReport()
        {
            var json = new JsonResult();

            var list = context.GetNetworkValidationTestReport();
            // rowCount is the number of entries in the list, so the client gets both the rows and
            // their total in one reply.
            json = Json(new { rows = list, rowCount = list.Count }, 
                 JsonRequestBehavior.AllowGet);


            return json;


        }

        /// <summary>
        /// Executes the network validation test.
        /// </summary>
        /// <param name="selTests">The sel tests.</param>
        /// <returns></returns>
        [DISAdminAuthorize]
            public string ExecuteNetworkValidationTest(string selTests)
        {
            // A null or empty selection returns an empty string without calling the model, unlike
            // every status word returned below.
            if (string.IsNullOrEmpty(selTests))
            {
                return string.Empty;
            }

            List<NetworkValidationType> tests = new List<NetworkValidationType>();

            // Names must match exactly, with no trimming: "Internet,FTP_Server" yields two tests,
            // while "Internet, FTP_Server" yields only Internet because the second piece starts
            // with a space and falls to the default case.
            string[] testNames = selTests.Split(',');

            foreach (string testName in testNames)
            {
                switch (testName)
                {
                    case "Internet":
                        tests.Add(NetworkValidationType.Internet_Access_Check);
                        break;
                    case "Upload_Server":
                        tests.Add(NetworkValidationType.UploadServer_Access_Check);
                        break;
                    case "SupportAssist_Server":
                        tests.Add(NetworkValidationType.SupportAssistServer_Access_Check);
                        break;
                    case "FTP_Server":
                        tests.Add(NetworkValidationType.FTPServer_Access_Check);
                        break;
                    case "Local_SMTP_Server":
                        tests.Add(NetworkValidationType.Local_SMTPServer_Access_Check);
                        break;
                    case "OpenManage_Essentials_Service":
                        tests.Add(NetworkValidationType.OME_Service_Access_Check);
                        break;
                    // Unrecognised names are dropped silently, so if none match, the model is
                    // called with an empty list.
                    default:
                        break;
                }
            }

            OperationStatus status = context.ExecuteNetworkValidationTest(tests);

            // Any status other than Success or Error, including values not listed, is reported as
            // "Unknown".
            switch (status)
            {
                case OperationStatus.Success:
                    return "Success";
                case OperationStatus.Error:
                    return "Failed";
                case OperationStatus.Unknown:
                    return "Unknown";
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Checks the REST exception.
        /// </summary>
        /// <returns></returns>
        public JsonResult CheckRestException()
        {
            var json = new JsonResult();
            var loc = context.GetRestException();

            // Each connectivity result is reduced to its localized error text, so the reply holds
            // strings in the order the model returned them.
            List<string> errorDetails = loc.Select(connectivityResult => UIHelper.GetLocalizedNetworkErrorDetails(connectivityResult.ErrorCode)).ToList();

            json = Json(new { rows = errorDetails, rowCount = errorDetails.Count },
                 JsonRequestBehavior.AllowGet);


            return json;
        }
    }

    /// <summary>
    /// Holds one connectivity test's name, description, status and run time, all as strings.
    /// </summary>
    public class NetworkValidatationTest
    {
        public string ConnectivityTestName { get; set; }

        public string Description { get; set; }

        public string Status { get; set; }

        public string TestRunDateTime { get; set; }



    }

  



  
}
