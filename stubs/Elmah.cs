// Replacement for the Elmah error log package (elmah.corelibrary), which no registry here serves:
// only the members that the web application calls. The default log is an XmlFileErrorLog that
// writes each error as an XML file in its folder.
using System;
using System.IO;
using System.Web;
using System.Xml.Linq;

namespace Elmah
{
    public abstract class ErrorLog
    {
        private static readonly ErrorLog defaultLog = new XmlFileErrorLog();

        public static ErrorLog GetDefault(HttpContext context)
        {
            return defaultLog;
        }

        public abstract void Log(Exception exception, HttpContext context);
    }

    public class XmlFileErrorLog : ErrorLog
    {
        private string _logPath;

        public override void Log(Exception exception, HttpContext context)
        {
            DateTime time = DateTime.UtcNow;
            string user = context != null && context.User != null ? context.User.Identity.Name : string.Empty;
            Directory.CreateDirectory(_logPath);
            new XElement("error",
                new XAttribute("type", exception.GetType().FullName),
                new XAttribute("message", exception.Message),
                new XAttribute("host", Environment.MachineName),
                new XAttribute("user", user),
                new XAttribute("time", time.ToString("o")),
                new XElement("detail", exception.ToString()))
                .Save(Path.Combine(_logPath, string.Format("error-{0:yyyy-MM-ddHHmmssZ}-{1}.xml", time, Guid.NewGuid())));
        }
    }

    public class ErrorSignal
    {
        private readonly HttpContext context;

        private ErrorSignal(HttpContext context)
        {
            this.context = context;
        }

        public static ErrorSignal FromCurrentContext()
        {
            return new ErrorSignal(HttpContext.Current);
        }

        public void Raise(Exception exception, HttpContext context)
        {
            ErrorLog.GetDefault(context ?? this.context).Log(exception, context ?? this.context);
        }
    }
}
