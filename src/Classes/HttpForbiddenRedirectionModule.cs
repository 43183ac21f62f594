/*
 * HTTP module that lets HTTPS requests through and sends plain HTTP requests to the 403.htm page,
 * ending them before any handler runs.
 */
using System;
using System.Web;

namespace Torritix.Services.PHome.Web.Classes
{
    public class HttpForbiddenRedirectionModule : IHttpModule
    {
        public void Init(HttpApplication context)
        {
            context.BeginRequest += new EventHandler(context_BeginRequest);
        }

        private void context_BeginRequest(object sender, EventArgs e)
        {
            HttpApplication app = (HttpApplication)sender;
            HttpContext context = app.Context;

            // The scheme is compared case-insensitively. Any scheme other than http or https falls
            // through untouched.
            if (HttpContext.Current.Request.Url.Scheme.Equals(Uri.UriSchemeHttps, StringComparison.CurrentCultureIgnoreCase))
            {
                return;
            }

            if (HttpContext.Current.Request.Url.Scheme.Equals(Uri.UriSchemeHttp, StringComparison.CurrentCultureIgnoreCase))
            {
                context.Response.StatusCode = (int)System.Net.HttpStatusCode.Forbidden;
                // 403.htm is a relative URL, so it resolves against the directory of the requested
                // URL.
                context.Response.Redirect("403.htm");
                context.Response.End();
            }
        }


        public void Dispose()
        {
        }
    }
}
