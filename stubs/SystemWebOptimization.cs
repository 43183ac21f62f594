// Replacement for the System.Web.Optimization package (Microsoft.AspNet.Web.Optimization), which no
// registry here serves: only the members that the web application calls. Render writes a tag for
// each file of a bundle that exists; files are not combined or minified.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;

namespace System.Web.Optimization
{
    public class Bundle
    {
        private readonly List<string> includes = new List<string>();

        public string Path { get; private set; }

        protected Bundle(string virtualPath)
        {
            Path = virtualPath;
        }

        public Bundle Include(params string[] virtualPaths)
        {
            includes.AddRange(virtualPaths);
            return this;
        }

        /// <summary>
        /// The existing files of the bundle, in the order included; {version} stands for a version
        /// such as 1.10.2 in the file name.
        /// </summary>
        internal IEnumerable<string> Files(IgnoreList ignoreList)
        {
            foreach (string include in includes)
            {
                string directory = VirtualPathUtility.GetDirectory(include);
                string physical = HostingEnvironment.MapPath(directory);
                if (physical == null || !Directory.Exists(physical))
                {
                    continue;
                }
                Regex pattern = new Regex("^" + Regex.Escape(VirtualPathUtility.GetFileName(include)).Replace(@"\{version}", @"\d+(\.\d+)*") + "$", RegexOptions.IgnoreCase);
                foreach (string file in Directory.GetFiles(physical).Select(f => System.IO.Path.GetFileName(f)).OrderBy(f => f))
                {
                    if (pattern.IsMatch(file) && !ignoreList.Ignores(file))
                    {
                        yield return VirtualPathUtility.ToAbsolute(directory + file);
                    }
                }
            }
        }
    }

    public class ScriptBundle : Bundle
    {
        public ScriptBundle(string virtualPath) : base(virtualPath)
        {
        }
    }

    public class StyleBundle : Bundle
    {
        public StyleBundle(string virtualPath) : base(virtualPath)
        {
        }
    }

    /// <summary>
    /// File name patterns (with * as a wildcard) that bundles leave out.
    /// </summary>
    public class IgnoreList
    {
        private readonly List<string> patterns = new List<string> { "*.intellisense.js", "*-vsdoc.js", "*.debug.js" };

        public void Clear()
        {
            patterns.Clear();
        }

        internal bool Ignores(string fileName)
        {
            return patterns.Any(p => Regex.IsMatch(fileName, "^" + Regex.Escape(p).Replace(@"\*", ".*") + "$", RegexOptions.IgnoreCase));
        }
    }

    public class BundleCollection
    {
        private readonly Dictionary<string, Bundle> bundles = new Dictionary<string, Bundle>(StringComparer.OrdinalIgnoreCase);

        public IgnoreList IgnoreList { get; private set; }

        public BundleCollection()
        {
            IgnoreList = new IgnoreList();
        }

        public void Add(Bundle bundle)
        {
            bundles[bundle.Path] = bundle;
        }

        internal IHtmlString Render(string tagFormat, string[] paths)
        {
            StringBuilder html = new StringBuilder();
            foreach (string path in paths)
            {
                Bundle bundle;
                IEnumerable<string> files = bundles.TryGetValue(path, out bundle) ? bundle.Files(IgnoreList) : new[] { VirtualPathUtility.ToAbsolute(path) };
                foreach (string file in files)
                {
                    html.AppendFormat(tagFormat, HttpUtility.HtmlAttributeEncode(file)).AppendLine();
                }
            }
            return new HtmlString(html.ToString());
        }
    }

    public static class BundleTable
    {
        private static readonly BundleCollection bundles = new BundleCollection();

        public static BundleCollection Bundles
        {
            get { return bundles; }
        }

        /// <summary>
        /// Render never reads this flag in this stub, so every existing file keeps its own tag; in
        /// the real library, turning optimizations on renders one combined, minified bundle address
        /// instead.
        /// </summary>
        public static bool EnableOptimizations { get; set; }
    }

    public static class Scripts
    {
        public static IHtmlString Render(params string[] paths)
        {
            return BundleTable.Bundles.Render("<script src=\"{0}\"></script>", paths);
        }
    }

    public static class Styles
    {
        public static IHtmlString Render(params string[] paths)
        {
            return BundleTable.Bundles.Render("<link href=\"{0}\" rel=\"stylesheet\"/>", paths);
        }
    }
}
