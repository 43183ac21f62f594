/*
 * Wraps the response output in a gzip or deflate stream when the request's Accept-Encoding header
 * names one. When both are listed, gzip is chosen.
 */
using System.IO.Compression;
using System.Web;
using System.Web.Mvc;

namespace Torritix.Services.PHome.Web
{
    /// <summary>
    /// Compresses the response with gzip, or else deflate, when the request accepts it.
    /// </summary>
    public class CompressFilterAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            HttpRequestBase request = filterContext.HttpContext.Request;
            HttpResponseBase response = filterContext.HttpContext.Response;
            // A missing header becomes an empty string, so neither branch runs and the response
            // stays uncompressed. Lowercasing lets a header such as "GZIP" match.
            string acceptEncoding = (request.Headers["Accept-Encoding"] ?? string.Empty).ToLowerInvariant();

            if (acceptEncoding.Contains("gzip"))
            {
                response.AppendHeader("Content-Encoding", "gzip");
                // The header and the filter change together, so a client told the body is gzip
                // receives gzip bytes.
                response.Filter = new GZipStream(response.Filter, CompressionMode.Compress);
            }
            else if (acceptEncoding.Contains("deflate"))
            {
                response.AppendHeader("Content-Encoding", "deflate");
                response.Filter = new DeflateStream(response.Filter, CompressionMode.Compress);
            }
        }
    }
}
