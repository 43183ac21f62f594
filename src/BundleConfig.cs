/*
 * Registers the site's script and style bundles with ASP.NET optimization. Each bundle maps one
 * virtual URL to one or more files, and views reference the bundle URL instead of the files. The
 * collection passed in is filled once at startup.
 */
using System.Web;
using System.Web.Optimization;

namespace Torritix.Services.PHome.Web
{
    public static class BundleConfig
    {
        public static void RegisterBundles(BundleCollection bundles)
        {
            // The {version} token matches the version number in the file name, so a newer jQuery
            // file needs no change here.
            bundles.Add(new ScriptBundle("~/bundles/jquery")
                .Include("~/Content/Scripts/jquery-{version}.js"));

            bundles.Add(new ScriptBundle("~/bundles/jqueryui")
               .Include("~/Content/Scripts/jquery-ui-{version}.js"));

            bundles.Add(new ScriptBundle("~/bundles/phcommon")
                .Include("~/Content/Scripts/Common.js", "~/Content/Scripts/phome_popupWindow.js",
                         "~/Content/Scripts/jquery.cookie.js", "~/Content/Scripts/jquery.validate.js"));

            bundles.Add(new ScriptBundle("~/bundles/kendo").Include(
                         "~/Content/Scripts/kendo.custom.min.js"));

            bundles.Add(new StyleBundle("~/Content/common").Include("~/Content/CSS/main.css"));
            bundles.Add(new StyleBundle("~/Content/jqueryui").Include("~/Content/CSS/jquery-ui.css"));
            bundles.Add(new StyleBundle("~/Content/kendo/css").Include(
                            "~/Content/CSS/kendo.common.min.css",
                            "~/Content/CSS/kendo.default.min.css"));

            // Clearing the ignore list stops the default patterns from filtering files out of the
            // bundles. EnableOptimizations then forces bundling and minification on, even under
            // debug compilation.
            bundles.IgnoreList.Clear();
            BundleTable.EnableOptimizations = true;
        }
    }
}
