/*
 * HTTP module that strips the ETag header from every response just before the headers are sent, so
 * clients receive no entity tag to revalidate with.
 */
using System;
using System.Web;

namespace Torritix.Services.PHome.Web.Classes
{
    public class RemoveETagModule : IHttpModule
    {
        public void Dispose()
        {
        }

        public void Init(HttpApplication context)
        {
            context.PreSendRequestHeaders += new EventHandler(OnPreSendRequestHeaders);
        }

        private void OnPreSendRequestHeaders(object sender, EventArgs e)
        {
            // Guards against running when there is no current request context.
            if (HttpContext.Current != null)
            {
                HttpContext.Current.Response.Headers.Remove("ETag");
            }
        }
    }
}
