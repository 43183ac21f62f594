/*
 * Prepares every request for the controllers that derive from this class: before the action runs
 * it loads the UI culture, maintenance flag, user type, cloud tab data and default page info into
 * ViewBag, then calls the MVC pipeline. The public fields cloudUIModel and phomeCultureInfo are
 * filled here on each request and read later by derived actions. Service and connection failures
 * are caught per exception type and retried by calling ExecuteCore again, or logged and redirected
 * to the Error action. languageContext also serves the update check and auto-update trigger
 * actions.
 */
using System;
using System.Globalization;
using System.ServiceModel;
using System.ServiceModel.Security;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Mvc;
using Torritix.Services.PHome.Web.Model;
using Torritix.Services.PHome.Web.Model.Models;
using Torritix.Services.PHome.Web.Model.PluginService;
using Torritix.Services.PHome.Web.Services.Logging;

namespace Torritix.Services.PHome.Web.Controllers
{
    [DISUserAuthorize]
    public abstract class BaseController : Controller
    {
        /// <summary>
        /// Retry counters belong to the controller, so each request keeps its own retry budget.
        /// </summary>
        private int FaultExceptionCount;
        /// <summary>
        /// Each counter tracks recursive re-entries for one exception type and is capped at 2 by
        /// the handlers in ExecuteCore.
        /// </summary>
        private int ObjectDisposedExceptionCount;
        private int EndpointNotFoundExceptionCount;
        private int MessageSecurityExceptionCount;
        private int OMEDllFaultExceptionCount;
        private int exceptionCount;

        /// <summary>
        /// Source of culture, version, client ID, maintenance flag and update state;
        /// ResetConnection is called on it before endpoint and general-exception retries.
        /// </summary>
        private LocalizationModel languageContext = new LocalizationModel();
        private SecurityModel securityContext = new SecurityModel();

        /// <summary>
        /// Rebuilt in ExecuteCore before every action, so derived actions such as CloudUIContainer
        /// can read it without null checks.
        /// </summary>
        public CloudUIModel cloudUIModel;
        public CultureInfo phomeCultureInfo;
        /// <summary>
        /// Static, so one value is shared by every controller instance and request; whichever
        /// request ran ExecuteCore last sets it.
        /// </summary>
        public static bool MaintenenceMode;

        public string TorritixUpdateSoftwareKey
        {
            get
            {
                // Gives each session its own key, e.g. session ID "abc" yields
                // "TorritixUpdateSoftware_abc".
                return "TorritixUpdateSoftware_" + Session.SessionID;
            }
        }

        public string CurrentLoggedInUserName
        {
            get
            {
                return Regex.Replace(User.Identity.Name, ".+\\\\", "");
            }
        }

        /// <summary>
        /// ExecuteCore calls this with a plain PageInfo, and actions call it again with a more
        /// specific one, replacing ViewBag.PageInfo; the version and client ID are read again on
        /// every call.
        /// </summary>
        protected void SetPageInfor(PageInfo pageInfo)
        {
            ViewBag.PageInfo = pageInfo;
            ViewBag.VersionNumber = languageContext.GetPHomeVersion();
            ViewBag.ClientID = languageContext.GetPHomeClientID();
            ViewBag.CurrentLoggedInUserName = CurrentLoggedInUserName;
        }

        /// <summary>
        /// Returning true makes MVC use the synchronous execution path, which is what routes
        /// requests through the ExecuteCore override below.
        /// </summary>
        protected override bool DisableAsyncSupport
        {
            get
            {
                return true;
            }
        }

        protected override void ExecuteCore()
        {
            bool actionStarted = false;
            try
            {
                phomeCultureInfo = languageContext.GetPHomeUICulture();
                // Only the UI culture is replaced; CurrentCulture keeps the thread's existing value.
                Thread.CurrentThread.CurrentUICulture = phomeCultureInfo;
                ViewBag.phomeCultureName = phomeCultureInfo.DisplayName;
                ViewBag.IsMaintenenceMode = languageContext.MaintenenceMode;
                // Copies the dynamic ViewBag value into the shared static flag, so code without a
                // ViewBag can read the latest maintenance state.
                MaintenenceMode = ViewBag.IsMaintenenceMode;
                ViewBag.UserType = securityContext.GetUserType();
                cloudUIModel = new CloudUIModel();
                ViewBag.CloudTabs = cloudUIModel.CloudUIInfo.CloudUITabs;
                // Stored as 1 or 0 for the view: 1 when a cloud API key is configured.
                ViewBag.IsCloudUIEnable = string.IsNullOrEmpty(cloudUIModel.CloudUIInfo.CloudApiKey) ? 0 : 1;
                SetPageInfor(new PageInfo());
                // An exception thrown once base.ExecuteCore has started the action's filters and the
                // action also lands in the handlers below, which then log and redirect without a rerun.
                actionStarted = true;
                base.ExecuteCore();
            }
            catch (MessageSecurityException eSecurity)
            {
                // Before the action starts, each handler re-enters ExecuteCore recursively up to two
                // times, giving three attempts in total before logging and redirecting to the error page.
                if (MessageSecurityExceptionCount < 2 && !actionStarted)
                {
                    MessageSecurityExceptionCount++;
                    // The recursive call starts over from the top, reloading culture and ViewBag
                    // data; actionStarted is local, so the new call starts with it false while the
                    // counter carries over on the instance.
                    ExecuteCore();
                }
                else
                {
                    // Zeroed before logging and redirecting so a later failure on this instance
                    // gets a full set of retries again.
                    MessageSecurityExceptionCount = 0;
                    Logger.LogError(eSecurity);
                    Request.RequestContext.HttpContext.Response.Redirect(Url.Action("Error", "Error", new { errorType = DISErrorType.MessageSecurityException }));
                }
            }
            catch (EndpointNotFoundException eEndpoint)
            {
                // The connection is reset on every catch of this type, both before a retry and
                // before the final redirect.
                languageContext.ResetConnection();
                if (EndpointNotFoundExceptionCount < 2 && !actionStarted)
                {
                    EndpointNotFoundExceptionCount++;
                    ExecuteCore();
                }
                else
                {
                    EndpointNotFoundExceptionCount = 0;
                    Logger.LogError(eEndpoint);
                    Request.RequestContext.HttpContext.Response.Redirect(Url.Action("Error", "Error", new { errorType = DISErrorType.EndpointNotFoundException }));
                }
            }
            catch (ObjectDisposedException eDisposed)
            {
                if (ObjectDisposedExceptionCount < 2 && !actionStarted)
                {
                    ObjectDisposedExceptionCount++;
                    ExecuteCore();
                }
                else
                {
                    ObjectDisposedExceptionCount = 0;
                    Logger.LogError(eDisposed);
                    Request.RequestContext.HttpContext.Response.Redirect(Url.Action("Error", "Error", new { errorType = DISErrorType.ObjectDisposedException }));
                }
            }
            catch (FaultException<InvalidOMEInstallation> eOme)
            {
                // This handler must come before the plain FaultException catch because
                // FaultException<InvalidOMEInstallation> derives from it; otherwise it would never
                // be reached.
                if (OMEDllFaultExceptionCount < 2 && !actionStarted)
                {
                    OMEDllFaultExceptionCount++;
                    ExecuteCore();
                }
                else
                {
                    OMEDllFaultExceptionCount = 0;
                    Logger.LogError(eOme);
                    Request.RequestContext.HttpContext.Response.Redirect(Url.Action("Error", "Error", new { errorType = DISErrorType.InvalidOMEInstallation }));
                }
            }
            catch (FaultException eFault)
            {
                if (FaultExceptionCount < 2 && !actionStarted)
                {
                    FaultExceptionCount++;
                    ExecuteCore();
                }
                else
                {
                    FaultExceptionCount = 0;
                    Logger.LogError(eFault);
                    Request.RequestContext.HttpContext.Response.Redirect(Url.Action("Error", "Error", new { errorType = DISErrorType.FaultException }));
                }
            }
            catch (Exception e)
            {
                // Last catch, so it only handles exceptions not matched by the more specific
                // handlers above.
                languageContext.ResetConnection();
                if (exceptionCount < 2 && !actionStarted)
                {
                    exceptionCount++;
                    ExecuteCore();
                }
                else
                {
                    exceptionCount = 0;
                    Logger.LogError(e);
                    Request.RequestContext.HttpContext.Response.Redirect(Url.Action("Error", "Error", new { errorType = DISErrorType.Exception }));
                }
            }
            // Runs after success and after each handled failure; a nested retry zeroes the
            // counters, and the outer call then zeroes them again as it unwinds.
            FaultExceptionCount = 0;
            ObjectDisposedExceptionCount = 0;
            EndpointNotFoundExceptionCount = 0;
            MessageSecurityExceptionCount = 0;
            OMEDllFaultExceptionCount = 0;
            exceptionCount = 0;
        }

        public string CheckUpdates()
        {
            string result = string.Empty;
            bool hasUpdate = languageContext.GetTorritixUpdateSoftware();
            // Returns the literal strings "True" or "False" rather than a JSON value.
            result = hasUpdate ? "True" : "False";
            return result;
        }

        public void TriggerAutoUpdate()
        {
            // Passes straight through to languageContext; this controller keeps no state for it.
            languageContext.TriggerAutoUpdate();
        }
    }
}
