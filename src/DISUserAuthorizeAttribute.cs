/*
 * MVC authorization filter that admits the DISAdmin and DISUser types alike, as reported by a new
 * SecurityModel on each check. Any other type gets the base class's 401 unauthorized result.
 */
using System.Web.Mvc;
using Torritix.Services.PHome.Web.Model;

namespace Torritix.Services.PHome.Web
{
    public class DISUserAuthorizeAttribute : AuthorizeAttribute
    {
        protected override bool AuthorizeCore(System.Web.HttpContextBase httpContext)
        {
            SecurityModel _securityModel = new SecurityModel();
            var userType = _securityModel.GetUserType();

            return (userType == Model.PluginService.UserType.DISAdmin || userType == Model.PluginService.UserType.DISUser) ? true : false;
        }
    }
}
