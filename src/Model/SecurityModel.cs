/*
 * Asks the service for the role of the current request's user, identified by the identity name.
 */
using System.Web;
using Torritix.Services.PHome.Web.Model.PluginService;

namespace Torritix.Services.PHome.Web.Model
{
    public class SecurityModel
    {
        public UserType GetUserType()
        {
            return LocalizationModel.Service.GetUserType(HttpContext.Current.User.Identity.Name);
        }
    }
}
