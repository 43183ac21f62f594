/*
 * Shows a localized error page chosen by DISErrorType. The action first applies the UI culture
 * from LocalizationModel to the current thread, then picks a view rendered inside the shared error
 * layout.
 */
using System.Globalization;
using System.Threading;
using Torritix.Services.PHome.Localization.UI;
using System.Resources;
using System.Web.Mvc;
using Torritix.Services.PHome.Web.Model;

namespace Torritix.Services.PHome.Web.Controllers
{
    /// <summary>
    /// Contains property of controller.
    /// </summary>
    public class ErrorController : Controller
    {
        private LocalizationModel languageContext = new LocalizationModel();

        #region Public Methods
        /// <summary>
        /// Gets Error page based on Error Type.
        /// </summary>
        /// <param name="errorType">Type of the error.</param>
        /// <returns>Error View</returns>
        public ActionResult Error(DISErrorType errorType)
        {
            CultureInfo culture = languageContext.GetPHomeUICulture();
            // The culture must be set before the view renders so that its resource strings come
            // out in the configured language; the UI culture copies the same value.
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

            ViewBag.ErrorPageInfo = new ErrorPageInfo() { MainSectionName = Torritix.Services.PHome.Localization.UI.Error.WINDOW_TITLE, UIPage = UIPages.Error };
            // Endpoint-not-found and general exceptions get their own views; every other error
            // type falls back to the Error view.
            switch (errorType)
            {
                case DISErrorType.EndpointNotFoundException:
                    return View("ServiceNotFound", "~/Views/Shared/ErrorLayout.cshtml");
                case DISErrorType.Exception:
                    return View("General", "~/Views/Shared/ErrorLayout.cshtml");
                default:
                    return View("Error", "~/Views/Shared/ErrorLayout.cshtml");
            }
        }
        #endregion Public Methods
    }
}
