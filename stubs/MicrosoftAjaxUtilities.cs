// Replacement for Microsoft.Ajax.Utilities (the AjaxMin minifier), which no registry here serves:
// only the members that the web application calls, handing the work on to NUglify.
using NUglify;

namespace Microsoft.Ajax.Utilities
{
    public enum EvalTreatment
    {
        Ignore,
        MakeImmediateSafe,
        MakeAllSafe
    }

    public class CodeSettings
    {
        public EvalTreatment EvalTreatment { get; set; }

        public bool PreserveImportantComments { get; set; }

        public CodeSettings()
        {
            PreserveImportantComments = true;
        }
    }

    public class Minifier
    {
        public string MinifyJavaScript(string source, CodeSettings codeSettings)
        {
            var settings = new NUglify.JavaScript.CodeSettings
            {
                EvalTreatment = (NUglify.JavaScript.EvalTreatment)System.Enum.Parse(typeof(NUglify.JavaScript.EvalTreatment), codeSettings.EvalTreatment.ToString()),
                PreserveImportantComments = codeSettings.PreserveImportantComments
            };
            return Uglify.Js(source, settings).Code;
        }
    }
}
