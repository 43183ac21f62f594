/*
 * Shows a page that embeds a cloud tab, whose URL gets an encrypted token and the client ID
 * appended as query parameters. CreateToken builds the token from client details, local host name,
 * IPv4 address, timestamp and locale, encrypts it with the cloud API key, and URL-encodes it. Both
 * methods depend on cloudUIModel and phomeCultureInfo, which BaseController fills before the
 * action runs. If no API key or tabs are configured, or any error occurs, the user is redirected
 * to the case list.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using Torritix.Services.PHome.Web.Model;
using Torritix.Services.PHome.Web.Services.Logging;
using System.Net.Sockets;
using System.Web;
using Torritix.Services.PHome.Web.Model.PluginService;
using System.Net;
using Torritix.Services.PHome.Web.Classes;

namespace Torritix.Services.PHome.Web.Controllers
{
    [RedirectRegistration]
    public class CloudUIController : BaseController
    {
        public ActionResult CloudUIContainer(string cloudTabName)
        {
            try
            {
                if (!string.IsNullOrEmpty(cloudUIModel.CloudUIInfo.CloudApiKey) && cloudUIModel.CloudUIInfo.CloudUITabs.Length > 0)
                {
                    // Find returns null when no tab has this display name; the TabUrl access then
                    // throws, and the catch below redirects to the case list.
                    string cloudTabUrl = cloudUIModel.CloudUIInfo.CloudUITabs.ToList().Find(item => item.TabDisplayName == cloudTabName).TabUrl;
                    string token = CreateToken();

                    // For a tab URL U, token T and client ID 42 this yields "U?dsat=T&id=42"; U
                    // must not already contain a query string.
                    ViewBag.cloudTabUrl = string.Format("{0}?dsat={1}&id={2}", cloudTabUrl, token, cloudUIModel.CloudUIInfo.ClientId);
                    ViewBag.CloudTabSelected = cloudTabName;

                    CasePageInfo cPage = new CasePageInfo()
                    {
                        UIPage = UIPages.CloudUI
                    };
                    SetPageInfor(cPage);
                    return View();
                }
                return Redirect(Url.Content("~/Case/AllCases"));
            }
            catch (Exception e)
            {
                Logger.LogError(e);
                return Redirect(Url.Content("~/Case/AllCases"));
            }
        }

        private string CreateToken()
        {
            string hostName = string.Empty;
            string ipAddress = string.Empty;
            string token = string.Empty;

            try
            {
                // An empty host name makes Dns resolve the local machine, so hostName is this
                // server's name.
                hostName = System.Net.Dns.GetHostEntry("").HostName;

                IPAddress[] ipAddresses = System.Net.Dns.GetHostAddresses(hostName);

                if (ipAddresses != null && ipAddresses.Length > 0)
                {
                    // The first address is the fallback; the loop replaces it with the first IPv4
                    // address if one exists.
                    ipAddress = ipAddresses[0].ToString();

                    foreach (IPAddress ip in ipAddresses)
                    {
                        if (ip.AddressFamily == AddressFamily.InterNetwork)
                        {
                            ipAddress = ip.ToString();
                            break;
                        }
                    }
                }
            }
            catch (Exception eDns)
            {
                // DNS failures are logged, not rethrown, so the token is still built with whatever
                // host name and address were found.
                Logger.LogError(eDns);
            }

            try
            {
                // The TTL value is a local yyyyMMddHHmmss timestamp followed directly by the local
                // time zone display name, with no separator.
                String encryptString = "clientId=" + cloudUIModel.CloudUIInfo.ClientId +
                                    "&TTL=" + DateTime.Now.ToString("yyyyMMddHHmmss") + TimeZoneInfo.Local.DisplayName +
                                    "&CompanyName=" + cloudUIModel.CloudUIInfo.CompanyName +
                                    "&hostName=" + hostName +
                                    "&ClientIPAddress=" + ipAddress +
                                    "&PrimaryEmailAddress=" + cloudUIModel.CloudUIInfo.PrimaryEmailAddress +
                                    "&PrimaryPhoneNumber=" + cloudUIModel.CloudUIInfo.PrimaryPhoneNumber +
                                    "&Locale=" + phomeCultureInfo.Name;

                token = Classes.CryptoUtil.encryptViaAES(cloudUIModel.CloudUIInfo.CloudApiKey, encryptString);
                // UrlEncode writes spaces as "+", and the next line turns those into "%20"; any
                // "+" from the encryption output has already become "%2B".
                token = HttpUtility.UrlEncode(token);
                token = token.Replace("+", "%20");
            }
            catch (Exception eDns)
            {
                // If encryption fails, the error is logged and an empty token is returned, and the
                // tab URL is still built with it.
                Logger.LogError(eDns);
            }

            return token;
        }
    }
}
