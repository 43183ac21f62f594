/*
 * Registers areas, bundles, filters and routes at start-up and works out the Elmah log folder from
 * a registry value, falling back to a folder under Program Files when that value is null or empty.
 * The folder is kept in a static field and written into the default Elmah XML error log at the
 * start of every request, so Application_Start must have run first. A new session gets a
 * placeholder entry so that a session cookie is issued.
 */
using Torritix.Services.PHome.Common.Enums;
using Torritix.Services.PHome.Web.Model;
using Elmah;
using System;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using System.Web.Optimization;
using System.Web.Routing;

namespace Torritix.Services.PHome.Web
{
    public class MvcApplication : System.Web.HttpApplication
    {
        /// <summary>
        /// Reflection handle to the XML log's non-public path field; GetField returns null if no
        /// instance field has that name, and SetValue would then throw.
        /// </summary>
        private static readonly FieldInfo ElmahLogPathField = typeof(XmlFileErrorLog).GetField("_logPath", BindingFlags.NonPublic | BindingFlags.Instance);

        private static string _elmahDirectory;

        protected void Application_Start()
        {
            AreaRegistration.RegisterAllAreas();

            BundleConfig.RegisterBundles(BundleTable.Bundles);
            FilterConfig.RegisterGlobalFilters(GlobalFilters.Filters);

            // Get logging location
            LocalizationModel locModel = new LocalizationModel();
            string regLocation = locModel.GetValueFromRegistry(RegistryEntry.ServiceLoggingLocation);

            // Check for the need to register
            bool registrationSetupRequired = locModel.IsRegistrationSetupRequired();
            // Which routes get registered depends on whether registration setup is still required.
            RouteConfig.RegisterRoutes(RouteTable.Routes, registrationSetupRequired);

            if (string.IsNullOrEmpty(regLocation))
            {
                _elmahDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\Torritix\Torritix Integrated Support\logs\Elmah";
            }
            else
            {
                // Adds a separator only when one is missing, so D:\logs\ and D:\logs both give
                // D:\logs\Elmah.
                if (regLocation.EndsWith(@"\"))
                    _elmahDirectory = regLocation + "Elmah";
                else
                    _elmahDirectory = regLocation + @"\Elmah";
            }
        }

        protected void Application_BeginRequest()
        {
            // The cast throws if the configured default error log is not an XmlFileErrorLog.
            XmlFileErrorLog elmahLog = (XmlFileErrorLog)ErrorLog.GetDefault(HttpContext.Current);

            ElmahLogPathField.SetValue(elmahLog, _elmahDirectory);
        }

        protected void Session_Start(object sender, EventArgs e)
        {
            // Initialising an empty Session with the name "__MyAppSession" to ensure that ASP.Net will send a "Set-Cookie" HTTP
            //  header in  subsequent responses, which will allow sessions to be persisted across page reloads
            HttpContext.Current.Session.Add("__MyAppSession", string.Empty);
        }
    }
}
