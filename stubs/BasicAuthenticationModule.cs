// Stand-in for Windows authentication, which Mono's web server lacks: the user name comes from an HTTP
// Basic Authorization header (the password is not checked) and becomes HttpContext.User. A request
// without the header is answered 401, and every 401 carries a Basic challenge.
using System;
using System.Security.Principal;
using System.Text;
using System.Web;

namespace Torritix.Services.PHome.Stubs
{
    public class BasicAuthenticationModule : IHttpModule
    {
        public void Init(HttpApplication context)
        {
            context.AuthenticateRequest += OnAuthenticateRequest;
            context.EndRequest += OnEndRequest;
        }

        private static void OnAuthenticateRequest(object sender, EventArgs e)
        {
            HttpApplication application = (HttpApplication)sender;
            string header = application.Request.Headers["Authorization"];
            string userName = string.Empty;
            if (header != null && header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                userName = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim())).Split(':')[0];
            }
            if (userName.Length == 0)
            {
                application.Response.StatusCode = 401;
                application.CompleteRequest();
                return;
            }
            application.Context.User = new GenericPrincipal(new GenericIdentity(userName, "Basic"), new string[0]);
        }

        private static void OnEndRequest(object sender, EventArgs e)
        {
            HttpApplication application = (HttpApplication)sender;
            if (application.Response.StatusCode == 401)
            {
                application.Response.AppendHeader("WWW-Authenticate", "Basic realm=\"PHome\"");
            }
        }

        public void Dispose()
        {
        }
    }
}
