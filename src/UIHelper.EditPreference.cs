/*
 * Turns result codes and keys from proxy, SMTP, credential, device and grouping checks into text
 * for the current UI culture, and builds sorted key and value lists of languages and countries.
 * Enum-keyed methods switch to compiled resource properties. String-keyed methods load named
 * resource sets from the localization assembly in UIHelper.path, for the culture that
 * languageContext supplies. Every method catches its own exceptions and returns a fallback,
 * usually an empty string or list.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using Torritix.Services.PHome.Common.Enums;
using Torritix.Services.PHome.Web.Model.PluginService;

namespace Torritix.Services.PHome.Web
{
    public static partial class UIHelper
    {
        public static string GetLocalizedProxyErrorMessages(ProxyTestResultCode resultCode, string message)
        {
            // Every listed code and any other value reaches an assignment, so the initial enum
            // name is always replaced. For example, KO_PROXY_GATEWAY_TIMEOUT yields
            // PROXY_NOT_REACHABLE.
            string localizedMessage = resultCode.ToString();
            try
            {
                //Based on the test result code, find and return the message from the localization resource file.
                switch (resultCode)
                {
                    case ProxyTestResultCode.KO_CLIENT_REGISTER_FAILED:
                        localizedMessage = Localization.UI.Profile.PROXY_CLIENT_REGISTRATION_FAILED;
                        break;
                    case ProxyTestResultCode.OK_CLIENT_REGISTER_SUCCEED:
                        localizedMessage = Localization.UI.Profile.PROXY_CLIENT_REGISTRATION_SUCCEEDED;
                        break;
                    case ProxyTestResultCode.KO_PROXY_AUTH_REQUIRED: 
                        localizedMessage = Localization.UI.Profile.PROXY_REQUIRE_AUTHENTICATION;
                        break;
                    case ProxyTestResultCode.OK_PROXY_SETTING_SAVED:
                        localizedMessage = Localization.UI.Profile.PROXY_SETTING_SAVED;
                        break;
                    case ProxyTestResultCode.OK_PROXY_SETTING_REVOKED:
                        localizedMessage = Localization.UI.Profile.PROXY_SETTING_REVOKED;
                        break;
                    // The email-report-on and connection-success codes share the generic
                    // apply-success text.
                    case ProxyTestResultCode.OK_EMAILREPORT_ON:
                    case ProxyTestResultCode.OK_PROXY_CONNECTION_SUCCEED:
                        localizedMessage = Localization.UI.Profile.LBL_APPLY_SUCCESS_MESSAGE;
                        break;
                    case ProxyTestResultCode.KO_PROXY_CONNECTION_TIMEOUT:
                    case ProxyTestResultCode.KO_PROXY_GATEWAY_TIMEOUT:
                        localizedMessage = Localization.UI.Profile.PROXY_NOT_REACHABLE;
                        break;
                    case ProxyTestResultCode.KO_PROXY_SETTING_NAME_COULD_NOT_BE_RESOLVED:
                        localizedMessage = Localization.UI.Profile.PROXY_NAME_COULD_NOT_RESOLVED;
                        break;
                    // These three codes get the same general error text as the default case.
                    case ProxyTestResultCode.KO_PROXY_SETTING_NOT_FOUND:
                    case ProxyTestResultCode.KO_PROXY_SETTING_SAVE_FAILED:
                    case ProxyTestResultCode.KO_XML_SERIALIZATION_SAVING_FAILED:
                    default:
                        localizedMessage = Localization.UI.Profile.PROXY_GENERAL_ERROR_MESSAGE;
                        break;
                }
            }
            catch
            {
                // A failed resource lookup also falls back to the general error text.
                localizedMessage = Localization.UI.Profile.PROXY_GENERAL_ERROR_MESSAGE;
            }
            return localizedMessage;
        }

        /// <summary>
        /// Looks up testType as a key in the NetworkValidationErrorCodes resources for the PHome UI
        /// culture. Returns null when the key is missing and empty text when loading throws.
        /// </summary>
        public static string GetLocalizedNetworkErrorDetails(string testType)
        {
            string errorMessage = string.Empty;
            try
            {
                CultureInfo phUICulture = languageContext.GetPHomeUICulture();

                // Assembly.LoadFrom uses the folder set by the static constructor. A missing file
                // throws, and the method then returns empty text.
                ResourceManager rmProgress = new ResourceManager("Torritix.Services.PHome.Localization.UI.NetworkValidationErrorCodes",
                                                    Assembly.LoadFrom(path + "\\Torritix.Services.PHome.Localization.dll"));


                // The createIfNotExists and tryParents arguments let the set fall back to a parent
                // or neutral culture when the exact culture has no resources.
                var rsProgress = rmProgress.GetResourceSet(phUICulture, true, true);

                errorMessage = rsProgress.GetString(testType);
            }
            catch
            {
            }
            return errorMessage;
        }

        /// <summary>
        /// Lists every entry of the PreferredLanguage resource set as Container key/value pairs,
        /// ordered by the localized name. On an exception, the list gathered so far is returned as
        /// it stands, unsorted.
        /// </summary>
        public static List<Container> GetLocalizedAllEmailLanguages()
        {
            List<Container> containers = new List<Container>();
            try
            {
                CultureInfo phUICulture = languageContext.GetPHomeUICulture();

                ResourceManager rmLanguage = new ResourceManager("Torritix.Services.PHome.Localization.UI.PreferredLanguage",
                                                    Assembly.LoadFrom(path + "\\Torritix.Services.PHome.Localization.dll"));

                var rsLanguage = rmLanguage.GetResourceSet(phUICulture, true, true);

                var enumerator = rsLanguage.GetEnumerator();

                while (enumerator.MoveNext())
                {
                    containers.Add(new Container { 
                        Key = enumerator.Key.ToString(), 
                        Value = enumerator.Value.ToString() 
                    });
                }

                // Sorting is by Value, the displayed text, with the default string comparer. For
                // example, the pairs (de, German) and (en, English) come out as English, then
                // German.
                containers = containers.OrderBy(x => x.Value).ToList();
            }
            catch
            {
            }

            return containers;
        }


        /// <summary>
        /// Works the same way as GetLocalizedAllEmailLanguages but reads the CustomerCountry
        /// resources. The rmLanguage and rsLanguage names carry over from that method.
        /// </summary>
        public static List<Container> GetLocalizedAllCountries()
        {
            List<Container> containers = new List<Container>();
            try
            {
                CultureInfo phUICulture = languageContext.GetPHomeUICulture();

                ResourceManager rmLanguage = new ResourceManager("Torritix.Services.PHome.Localization.UI.CustomerCountry",
                                                    Assembly.LoadFrom(path + "\\Torritix.Services.PHome.Localization.dll"));

                var rsLanguage = rmLanguage.GetResourceSet(phUICulture, true, true);

                var enumerator = rsLanguage.GetEnumerator();

                while (enumerator.MoveNext())
                {
                    containers.Add(new Container
                    {
                        Key = enumerator.Key.ToString(),
                        Value = enumerator.Value.ToString()
                    });
                }

                containers = containers.OrderBy(x => x.Value).ToList();
            }
            catch
            {
            }

            return containers;
        }
        /// <summary>
        /// Only the two TCP failure codes have text. Every other code returns an empty string.
        /// </summary>
        public static string GetLocalizedSmtpErrorMessages(SmtpTestResultCode resultCode)
        {
            string localizedMessage = string.Empty;
            try
            {
                //Based on the test result code, find and return the message from the localization resource file.
                switch (resultCode)
                {
                    case SmtpTestResultCode.KO_TCP_CONNECTION_FAILED:
                        localizedMessage = Localization.UI.NetworkValidationErrorCodes.SmtpConnectFailure;
                        break;
                    case SmtpTestResultCode.KO_TCP_CONNECTION_NO_RESPONSE:
                        localizedMessage = Localization.UI.NetworkValidationErrorCodes.SmtpNoResponse;
                        break;
                }
            }
            catch
            {
            }
            return localizedMessage;
        }

        /// <summary>
        /// NONE and any unlisted code both map to the generic RestError text. Only non-admin and
        /// unauthorized logins get specific messages.
        /// </summary>
        public static string GetLocalizedSystemCredentialErrorMessages(RestErrorCode resultCode)
        {
            string localizedMessage = string.Empty;
            try
            {
                //Based on the test result code, find and return the message from the localization resource file.
                switch (resultCode)
                {
                    case RestErrorCode.NONE:
                        localizedMessage = Localization.UI.NetworkValidationErrorCodes.RestError;
                        break;
                    case RestErrorCode.NONADMIN_LOGIN:
                        localizedMessage = Localization.UI.NetworkValidationErrorCodes.RestUserNonAdmin;
                        break;
                    case RestErrorCode.UNAUTHORIZED_USER_LOGIN:
                        localizedMessage = Localization.UI.NetworkValidationErrorCodes.RestUserUnauthorised;
                        break;
                    default:
                        localizedMessage = Localization.UI.NetworkValidationErrorCodes.RestError;
                        break;
                }
            }
            catch
            {
            }
            return localizedMessage;
        }

        /// <summary>
        /// Resolves a device validation code against ProgressDetails first and then
        /// ProgressErrorCode, returning empty text when neither set has it.
        /// </summary>
        public static string GetLocalizedDeviceValidationMessages(string code)
        {
            // Keys are upper-cased first, so "sa_102" looks up "SA_102". A null or empty code
            // passes through unchanged; a null key then throws inside GetString and ends up as
            // empty text.
            code = (string.IsNullOrEmpty(code)) ? code : code.ToUpper();
            string errorMessage = string.Empty;
            try
            {
                CultureInfo phUICulture = languageContext.GetPHomeUICulture();

                ResourceManager rmProgress = new ResourceManager("Torritix.Services.PHome.Localization.Types.ProgressDetails",
                                                    Assembly.LoadFrom(path + "\\Torritix.Services.PHome.Localization.dll"));

                ResourceManager rmProgressError = new ResourceManager("Torritix.Services.PHome.Localization.Types.ProgressErrorCode",
                                    Assembly.LoadFrom(path + "\\Torritix.Services.PHome.Localization.dll"));


                // Both sets use the same culture fallback as the other lookups.
                var rsProgress = rmProgress.GetResourceSet(phUICulture, true, true);
                var rsProgressError = rmProgressError.GetResourceSet(phUICulture, true, true);

                // ResourceSet.GetString returns null for a missing key, which lets ?? fall through
                // to the second set.
                errorMessage = rsProgress.GetString(code) ?? rsProgressError.GetString(code);
                errorMessage = (errorMessage == null) ? string.Empty : errorMessage;
            }
            catch (System.Exception)
            {
            }
            return errorMessage;
        }

        /// <summary>
        /// Uses the enum member name as the DeviceGroup resource key, so a member named X looks up
        /// "X". A missing key yields null, and a load failure yields empty text.
        /// </summary>
        public static string GetLocalizedDeviceGroupingMessages(DeviceGroupErrorCode resultCode)
        {
            string errorMessage = string.Empty;
            try
            {
                CultureInfo phUICulture = languageContext.GetPHomeUICulture();

                ResourceManager rmDeviceGrouping = new ResourceManager("Torritix.Services.PHome.Localization.UI.DeviceGroup",
                                                    Assembly.LoadFrom(path + "\\Torritix.Services.PHome.Localization.dll"));

                var rs = rmDeviceGrouping.GetResourceSet(phUICulture, true, true);

                // For a value with no enum member, ToString gives its number, which will not match
                // a name key.
                errorMessage = rs.GetString(resultCode.ToString());
            }
            catch
            {
            }
            return errorMessage;
        }
    }

    /// <summary>
    /// Key/value pair holding a resource key and its localized text.
    /// </summary>
    public class Container
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
