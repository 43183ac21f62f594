/*
 * Sets up URL routing and chooses the default landing page according to whether registration is
 * still required.
 */
using System.Web.Mvc;
using System.Web.Routing;

namespace Torritix.Services.PHome.Web
{
    public class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes, bool isRequired)
        {
            // Keeps .axd handler requests, such as WebResource.axd, out of MVC routing.
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            // Both branches register the same pattern under the name Default, and only the
            // defaults differ. For example, "/" goes to Profile/InitialRegistration when
            // isRequired is true and to Case/AllCases when it is false.
            if (isRequired)
            {
                routes.MapRoute(
                    "Default",                                              
                    "{controller}/{action}/{id}",
                    new { controller = "Profile", action = "InitialRegistration", id = UrlParameter.Optional }
                );
            }
            else
            {
                routes.MapRoute(
                    "Default",                                             
                    "{controller}/{action}/{id}",
                    new { controller = "Case", action = "AllCases", id = UrlParameter.Optional }
                );
            }
        }
    }
}
