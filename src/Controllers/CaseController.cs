/*
 * Serves the case list page, the JSON data behind it and an admin-only connectivity test that
 * turns CaseModel's OperationStatus into plain text. Culture, ViewBag and error handling come from
 * BaseController.ExecuteCore.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using System.Linq;
using Torritix.Services.PHome.Web.Model;
using Torritix.Services.PHome.Web.Model.PluginService;
using Torritix.Services.PHome.Web.Services.Logging;
using System.Web;

namespace Torritix.Services.PHome.Web.Controllers
{
    [RedirectRegistration]
    public class CaseController : BaseController
    {
        // GET: /Case/
        private CaseModel context = new CaseModel();
        public ActionResult AllCases()
        {
            CasePageInfo cPage = new CasePageInfo()
            {
                UIPage = UIPages.Cases
            };
            // Sets the layout's page marker to Cases so the matching navigation entry is chosen.
            SetPageInfor(cPage);
            return View();
        }

        public JsonResult GetAllCaseDetails()
        {
            IEnumerable<CaseOverview> cases = context.Cases.Select(c => c);
            // Materialises the sequence once, so the loop below changes the same objects that are
            // later serialised.
            IList<CaseOverview> list = cases as IList<CaseOverview> ?? cases.ToList();
            foreach (CaseOverview caseOverview1 in list)
            {
                // Tags longer than 7 characters are cut to the text before the first hyphen, e.g.
                // "ABC1234-X9" becomes "ABC1234"; a long tag with no hyphen stays unchanged.
                if (caseOverview1.ServiceTag != null && caseOverview1.ServiceTag.Length > 7)
                {
                    string[] tags = caseOverview1.ServiceTag.Split('-');
                    caseOverview1.ServiceTag = tags[0];
                }
            }

            // AllowGet is required because MVC refuses to return JSON to GET requests by default.
            return Json(new
                {
                    records = list.ToList(),
                    total = list.ToList().Count()
                }, JsonRequestBehavior.AllowGet);
        }

        public ActionResult Index()
        {
            return RedirectToAction("AllCases");
        }
        [DISAdminAuthorize]
        [HttpGet]
        public string DoConnectivityTest()
        {
            OperationStatus status = context.DoConnectivityTest();
            String result = string.Empty;
            // Both Success and Successfull give "Success"; any value other than these and Failed
            // gives "Unknown".
            switch (status)
            {
                case OperationStatus.Failed:
                    result = "Failed";
                    break;
                case OperationStatus.Success:
                case OperationStatus.Successfull:
                    result = "Success";
                    break;
                default:
                    result = "Unknown";
                    break;
            }
            return result;
        }
    }
}
