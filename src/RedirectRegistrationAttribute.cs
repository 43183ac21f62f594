/*
 * Action filter that sends the user to Profile/InitialRegistration while DeviceModel reports that
 * registration setup is required. Otherwise the action runs normally.
 */
using System.Web.Mvc;
using System.Web.Routing;
using Torritix.Services.PHome.Web.Model;
using Torritix.Services.PHome.Common.Enums;

namespace Torritix.Services.PHome.Web
{
    public class RedirectRegistrationAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// Created with the attribute instance, not once per request.
        /// </summary>
        DeviceModel context = new DeviceModel();

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            if (context.IsRegistrationSetupRequired())
            {
                var routeValues = new RouteValueDictionary();
                routeValues["controller"] = "Profile";
                routeValues["action"] = "InitialRegistration";
                // Setting Result short-circuits the action and returns the redirect instead.
                filterContext.Result = new RedirectToRouteResult(routeValues);
            }
        }
    }
}
