using Microsoft.Ajax.Utilities;
using System;
using System.Web.Mvc;

namespace Torritix.Services.PHome.Web.Classes
{
    public static class HtmlHelperExtensions
    {
        /// <summary>
        /// Renders the template block and returns its script minified. Null output becomes an empty
        /// string. Eval is handled with MakeImmediateSafe, and important comments are dropped.
        /// </summary>
        public static MvcHtmlString JsMinify(this HtmlHelper helper, Func<object, object> markup)
        {
            // Get JavaScript as string
            var unMinifiedContent = (markup(helper.ViewContext) ?? "").ToString();

            // Create new instance of minify
            var minifier = new Minifier();

            // Minify code
            var minifiedCode = minifier.MinifyJavaScript(unMinifiedContent, new CodeSettings
            {
                EvalTreatment = EvalTreatment.MakeImmediateSafe,
                PreserveImportantComments = false
            });

            // Send it back as a string
            return new MvcHtmlString(minifiedCode);
        }
    }
}
