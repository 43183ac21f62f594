/*
 * MVC authorization filter that admits a request only when SecurityModel reports the DISAdmin user
 * type. The HttpContext argument is not consulted.
 */
using System.Web.Mvc;
using Torritix.Services.PHome.Web.Model;

namespace Torritix.Services.PHome.Web
{
    public class DISAdminAuthorizeAttribute : AuthorizeAttribute
    {
        protected override bool AuthorizeCore(System.Web.HttpContextBase httpContext)
        {
            SecurityModel _securityModel = new SecurityModel();
            return (_securityModel.GetUserType() == Model.PluginService.UserType.DISAdmin) ? true : false;
        }
    }
}
