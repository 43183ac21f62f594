/*
 * Serves the profile and setup pages of a web UI. The GET actions load the current settings from a
 * PluginProfileModel into ViewBag and render a view. The POST actions read raw Request.Form
 * fields, build model objects, pass them to the model, and turn the returned OperationStatus into
 * short text, often pipe-delimited, for client script to split. Diagnostic log schedules travel as
 * cron strings: ConstructCronString builds one from form fields for saving or previewing, and
 * LogCollection turns a stored one back into pipe-delimited form values. Most page actions share
 * the pageInfo field, which InitialRegistration replaces, and contact details come from a separate
 * GroupModel.
 */
namespace Torritix.Services.PHome.Web.Controllers
{
    using Torritix.Services.PHome.Common;
    using Torritix.Services.PHome.Console.Common;
    using Torritix.Services.PHome.Web.Classes;
    using Torritix.Services.PHome.Web.Model;
    using Torritix.Services.PHome.Web.Model.PluginService;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Web.Mvc;
    using System.Web.Routing;

    public class ProfileController : BaseController
    {
        /// <summary>
        /// Model behind nearly every action. Views read its settings properties (PluginPreferences,
        /// Credentials, ProxySettings, SystemCreds, SmtpSettings, CustomerInfo). Its Update and
        /// test methods return the OperationStatus that each POST or test action maps to text. One
        /// instance is created per controller instance.
        /// </summary>
        private PluginProfileModel context = new PluginProfileModel();
        /// <summary>
        /// Used only by ContactInfo, to fetch the contact details it displays.
        /// </summary>
        private GroupModel groupcontext = new GroupModel();
        /// <summary>
        /// Starts as the Profile page descriptor built in the constructor and is passed unchanged
        /// to SetPageInfor by the settings views. InitialRegistration overwrites it before its own
        /// use.
        /// </summary>
        private PageInfo pageInfo;

        public ProfileController()
        {
            // Section names are left empty, so only UIPage tells this page apart from others.
            this.pageInfo = new PageInfo {
                MainSectionName = string.Empty,
                SubSectionName = string.Empty,
                UIPage = UIPages.Profile
            };
        }

        public ActionResult Index()
        {
            // Index has no view of its own and sends the browser on to the Preferences action.
            return base.RedirectToAction("Preferences");
        }

        [RedirectRegistration]
        public ActionResult Preferences()
        {
            // The view reads its data from ViewBag.Preferences; no model object is passed to
            // View().
            ViewBag.Preferences = context.PluginPreferences;
            SetPageInfor(pageInfo);
            return View();
        }
        
        [HttpPost]
        public string UpdatePreferEmailLanguage()
        {
            // The value goes to the model exactly as read, and is null when the form has no such
            // field.
            string LanguageCode = Request.Form["languageCode"];

            OperationStatus operationStatus = context.UpdatePreferEmailLanguage(LanguageCode);

            string status = string.Empty;
            // Returns plain text rather than JSON. Any status other than Failed or Successfull,
            // such as InputContainsErrors, becomes "Unknown".
            switch (operationStatus)
            {
                case OperationStatus.Failed: status = "Failed"; break;
                case OperationStatus.Successfull: status = "Success"; break;
                default: status = "Unknown"; break;
            }

            return status;
        }

        [HttpPost]
        public JsonResult UpdatePreferences()
        {
            // Each flag is true only when its form field is exactly "1"; a missing field or any
            // other text, such as "true", yields false. Several form names differ from the
            // properties they fill: "Pii" sets FilterPII, "ScheduledDiag" sets
            // EnableScheduledDiags and "ReportingOptInOptOut" sets ReportingOptIn.
            Preferences prefrences = new Preferences
            {
                EmailNotificationEnabled = Request.Form["EmailNotification"] == "1" ? true : false,
                EmailPreferredLanguage = Request.Form["LanguageID"],
                MaintenenceMode = Request.Form["MaintenenceMode"] == "1" ? true : false,
                AutorunDiagnosticTools = Request.Form["AutorunDiagnosticTools"] == "1" ? true : false,
                EnableScheduledDiags = Request.Form["ScheduledDiag"] == "1" ? true : false,
                FilterPII = Request.Form["Pii"] == "1" ? true : false,
                AutoUpdateOption = Request.Form["AutoUpdateOption"] == "1" ? true : false,
                ReportingOptIn = Request.Form["ReportingOptInOptOut"] == "1" ? true : false,
            };

            OperationStatus operationStatus = context.UpdatePreferences(prefrences);

            string status = string.Empty;
            switch (operationStatus)
            {
                case OperationStatus.Failed: status = "Failed"; break;
                case OperationStatus.Successfull: status = "Success"; break;
                default: status = "Unknown"; break;
            }
            // The response echoes the opt-in value that was submitted, not a value read back from
            // the model, alongside the status text.
            var data = new PreferenceResult
            {
                Status = status,
                ReportingOptInResult = prefrences.ReportingOptIn
            };

            // Wrapping in an anonymous object nests the result, so the client receives
            // {"data":{"Status":...,"ReportingOptInResult":...}} rather than the fields at the top
            // level.
            return Json(new { data }, JsonRequestBehavior.AllowGet);
        }
        
        [RedirectRegistration]
        public ActionResult ContactInfo()
        {
            // Offers every time zone the server's operating system reports, by display name only,
            // so the list depends on the host machine.
            var timeZoneNames = TimeZoneInfo.GetSystemTimeZones().Select(a => a.DisplayName).ToList();
            ViewBag.TimeZones = timeZoneNames;

            // The group id passed here is fixed. The groupId query value read further down only
            // goes to the view and does not change which details are loaded.
            var custInfo = groupcontext.GetContactDetailsForGroup(1);
            ViewBag.CustomerInfo = custInfo;

            // Both contacts are dereferenced directly, so the returned details and both contact
            // objects must be non-null for this action to render.
            var primaryContactTimeframe = custInfo.primaryContactField.preferContactTimeframeField;
            var secondaryContactTimeframe = custInfo.secondaryContactField.preferContactTimeframeField;

            var primaryContactTimeFrom = string.Empty;
            var primaryContactTimeFromMeridian = string.Empty;
            var primaryContactTimeTo = string.Empty;
            var primaryContactTimeToMeridian = string.Empty;

            var secondaryContactTimeFrom = string.Empty;
            var secondaryContactTimeFromMeridian = string.Empty;
            var secondaryContactTimeTo = string.Empty;
            var secondaryContactTimeToMeridian = string.Empty;

            // Splits a time frame such as "9 AM - 5 PM" into four groups: "9", "AM", "5", "PM".
            // The pattern is not anchored, so it takes the first matching run anywhere in the
            // text, and hours are one or two digits with no minutes.
            var formatPattern = "([0-9]{1,2}) (AM|PM) - ([0-9]{1,2}) (AM|PM)";

            // A null or empty frame leaves all four parts empty. Text that does not match gives an
            // unsuccessful Match whose groups all have an empty Value, so the parts also end up
            // empty instead of throwing.
            if (!string.IsNullOrEmpty(primaryContactTimeframe))
            {
                var primaryTimeMatch = Regex.Match(primaryContactTimeframe, formatPattern);
                primaryContactTimeFrom = primaryTimeMatch.Groups[1].Value;
                primaryContactTimeFromMeridian = primaryTimeMatch.Groups[2].Value;
                primaryContactTimeTo = primaryTimeMatch.Groups[3].Value;
                primaryContactTimeToMeridian = primaryTimeMatch.Groups[4].Value;
            }

            if (!string.IsNullOrEmpty(secondaryContactTimeframe))
            {
                // The secondary frame is parsed independently, so one contact's hours can be
                // filled while the other's stay empty.
                var secondaryTimeMatch = Regex.Match(secondaryContactTimeframe, formatPattern);
                secondaryContactTimeFrom = secondaryTimeMatch.Groups[1].Value;
                secondaryContactTimeFromMeridian = secondaryTimeMatch.Groups[2].Value;
                secondaryContactTimeTo = secondaryTimeMatch.Groups[3].Value;
                secondaryContactTimeToMeridian = secondaryTimeMatch.Groups[4].Value;
            }

            ViewBag.PrimaryContactTimeFrom = primaryContactTimeFrom;
            ViewBag.PrimaryMeridianFrom = primaryContactTimeFromMeridian;
            ViewBag.PrimaryContactTimeTo = primaryContactTimeTo;
            ViewBag.PrimaryMeridianTo = primaryContactTimeToMeridian;

            ViewBag.SecondaryContactTimeFrom = secondaryContactTimeFrom;
            ViewBag.SecondaryMeridianFrom = secondaryContactTimeFromMeridian;
            ViewBag.SecondaryContactTimeTo = secondaryContactTimeTo;
            ViewBag.SecondaryMeridianTo = secondaryContactTimeToMeridian;

            ViewBag.CountryList = UIHelper.GetLocalizedAllCountries();

            // Both query values reach the view as raw strings, and each is null when absent from
            // the URL.
            ViewBag.GroupId = Request.QueryString["groupId"];

            ViewBag.GroupName = Request.QueryString["groupName"];

            return View();
        }

        [HttpPost]
        public string UpdateContactInfo()
        {
            // Builds the customer header straight from form fields. Missing fields become null
            // properties rather than errors here.
            CustomerHeaderType contactInfo = new CustomerHeaderType
            {
                 companyNameField = Request.Form["CompanyName"],
                 countryCodeISOField = Request.Form["CountryCode"],            
                 primaryContactField = new ContactType            
                 {
                     firstNameField = Request.Form["PrimaryFirstName"],
                     lastNameField = Request.Form["PrimaryLastName"],
                     phoneNumber1Field = Request.Form["PrimaryPhone1"],
                     phoneNumber2Field = Request.Form["PrimaryPhone2"],
                     emailAddressField = Request.Form["PrimaryEmail"],
                 },
                 secondaryContactField = new ContactType
                 {
                     firstNameField = Request.Form["SecondaryFirstName"],
                     lastNameField = Request.Form["SecondaryLastName"],
                     phoneNumber1Field = Request.Form["SecondaryPhone1"],
                     phoneNumber2Field = Request.Form["SecondaryPhone2"],
                     emailAddressField = Request.Form["SecondaryEmail"],
                 },
            };

            string errorCode = string.Empty;
            string errorFieldName = string.Empty;
            // The model names the offending field and an error code through the out parameters;
            // they are only used in the InputContainsErrors case.
            OperationStatus operationStatus = context.UpdateCustomerInfo(contactInfo, out errorFieldName, out errorCode);            

            string status = string.Empty;
            switch (operationStatus)
            {
                case OperationStatus.Failed: status = "Failed"; break;
                case OperationStatus.Successfull: status = "Success"; break;
                // Yields "InputContainsErrors|<field>|<code>", with the enum name first, so the
                // client can split on '|'. Only this action also gives Unauthorized and
                // Inapplicable their own messages.
                case OperationStatus.InputContainsErrors: status = string.Format("{0}|{1}|{2}", operationStatus.ToString(), errorFieldName, errorCode); break;
                case OperationStatus.Unauthorized: status = "Authorisation Error"; break;
                case OperationStatus.Inapplicable: status = "Registration Error"; break;
                default: status = "Unknown"; break;
            }

            return status;
        }

        [RedirectRegistration]
        public ActionResult Credentials()
        {            
            ViewBag.Credentials = context.Credentials;

            SetPageInfor(pageInfo);
            return View();
        }

        [HttpPost]
        public string UpdateCredentials()
        {
            // Built once, before the type switch, from the schedule fields of the current form.
            // Whichever credential type is saved gets this same schedule, and it is compared
            // against that type's stored schedule.
            var cronString = ConstructCronString();
            
            var credentialType = Request.Form["CredentialType"];

            CredentialType currentCredentialType;
            // The TryParse result is ignored. Unparseable text leaves the enum's zero value, so
            // the switch handles it only if that value equals one of its cases. Otherwise the list
            // stays empty and is still passed to UpdateCredentials.
            Enum.TryParse(credentialType, out currentCredentialType);

            List<DiagnosticCredentials> credentials = new List<DiagnosticCredentials>();

            // Each case reads its own form field names into the same DiagnosticCredentials shape,
            // and at most one entry is added per request. A secret counts as modified whenever the
            // submitted text differs from the ten-asterisk placeholder, so an empty or missing
            // field also counts as modified.
            switch (currentCredentialType)
            {
                case CredentialType.Windows:
                    credentials.Add(new DiagnosticCredentials
                    {
                        CredentialType = CredentialType.Windows,
                        UserName = Request.Form["UserName"],
                        Password = Request.Form["Password"],
                        PasswordModified = Request.Form["Password"] != "**********" ? true : false,
                        CronString = cronString,
                        IsLogFrequencyModified = IsLogFrequencyChanged(currentCredentialType.ToString(), cronString)
                    });
                    break;
                                    
                case CredentialType.Linux:
                    credentials.Add(new DiagnosticCredentials
                    {
                        CredentialType = CredentialType.Linux,
                        UserName = Request.Form["LinuxUserName"],
                        Password = Request.Form["LinuxPassword"],
                        PasswordModified = Request.Form["LinuxPassword"] != "**********" ? true : false,
                        CronString = cronString,
                        IsLogFrequencyModified = IsLogFrequencyChanged(currentCredentialType.ToString(), cronString)
                    });
                    break;
                    
                case CredentialType.ESXi:
                    credentials.Add(new DiagnosticCredentials
                    {
                        CredentialType = CredentialType.ESXi,
                        UserName = Request.Form["VMUserName"],
                        Password = Request.Form["VMPassword"],
                        PasswordModified = Request.Form["VMPassword"] != "**********" ? true : false,
                        CronString = cronString,
                        IsLogFrequencyModified = IsLogFrequencyChanged(currentCredentialType.ToString(), cronString)
                    });
                    break;
                    
                case CredentialType.iDrac7:
                    credentials.Add(new DiagnosticCredentials
                    {
                        CredentialType = CredentialType.iDrac7,
                        UserName = Request.Form["IDrac7UserName"],
                        Password = Request.Form["IDrac7Password"],
                        PasswordModified = Request.Form["IDrac7Password"] != "**********" ? true : false,
                        CronString = cronString,
                        IsLogFrequencyModified = IsLogFrequencyChanged(currentCredentialType.ToString(), cronString)
                    });
                    break;
                  
                case CredentialType.CMC:
                    credentials.Add(new DiagnosticCredentials
                    {
                        CredentialType = CredentialType.CMC,
                        UserName = Request.Form["CMCUserName"],
                        Password = Request.Form["CMCPassword"],
                        PasswordModified = Request.Form["CMCPassword"] != "**********" ? true : false,
                        CronString = cronString,
                        IsLogFrequencyModified = IsLogFrequencyChanged(currentCredentialType.ToString(), cronString)
                    });
                    break;

                case CredentialType.PowerConnect:
                     // PowerConnect carries a second secret, the enable password, whose modified
                     // flag follows the same placeholder rule.
                     credentials.Add(new DiagnosticCredentials
                    {
                        CredentialType = CredentialType.PowerConnect,
                        UserName = Request.Form["PowerConnectUserName"],
                        Password = Request.Form["PowerConnectPassword"],
                        PowerConnectEnablePassword = Request.Form["PowerConnectEnablePassword"],
                        PasswordModified = Request.Form["PowerConnectPassword"] != "**********" ? true : false,
                        PowerConnectEnablePasswordModified = Request.Form["PowerConnectEnablePassword"] != "**********" ? true : false,
                         CronString = cronString,
                         IsLogFrequencyModified = IsLogFrequencyChanged(currentCredentialType.ToString(), cronString)
                    });
                    break;

                case CredentialType.EqualLogic:
                    // EqualLogic, like CompellentController below, adds a community string whose
                    // modified flag uses the same placeholder comparison.
                    credentials.Add(new DiagnosticCredentials
                    {
                        CredentialType = CredentialType.EqualLogic,
                        UserName = Request.Form["EqualLogicUserName"],
                        Password = Request.Form["EqualLogicPassword"],
                        CommunityString = Request.Form["EqualLogicCommunityString"],
                        PasswordModified = Request.Form["EqualLogicPassword"] != "**********" ? true : false,
                        CommunityStringModified = Request.Form["EqualLogicCommunityString"] != "**********" ? true : false,
                         CronString = cronString,
                         IsLogFrequencyModified = IsLogFrequencyChanged(currentCredentialType.ToString(), cronString)
                    });
                    break;

                case CredentialType.CompellentController:
                    credentials.Add(new DiagnosticCredentials
                    {
                        CredentialType = CredentialType.CompellentController,
                        UserName = Request.Form["CompellentUserName"],
                        Password = Request.Form["CompellentPassword"],
                        CommunityString = Request.Form["CompellentCommunityString"],
                        PasswordModified = Request.Form["CompellentPassword"] != "**********" ? true : false,
                        CommunityStringModified = Request.Form["CompellentCommunityString"] != "**********" ? true : false,
                         CronString = cronString,
                         IsLogFrequencyModified = IsLogFrequencyChanged(currentCredentialType.ToString(), cronString)
                    });
                    break;

                case CredentialType.PhysicalConnect:
                    // PhysicalConnect carries no user name or password, only the schedule and its
                    // changed flag.
                    credentials.Add(new DiagnosticCredentials
                    {
                        CredentialType = CredentialType.PhysicalConnect,
                        CronString = cronString,
                        IsLogFrequencyModified = IsLogFrequencyChanged(currentCredentialType.ToString(), cronString)
                    });
                    break;
            }

            // The reminder and removal flags go on the single entry. The guard matters because an
            // unmatched type leaves the list empty.
            if (credentials.Count > 0)
            {
                credentials[0].ShowOverwriteConfirmation = Request.Form["ShowReminder"] == "1" ? true : false;
                credentials[0].RemoveCustomCredentials = Request.Form["RemoveCustomCredentials"] == "1" ? true : false;
            }

            string errorFieldName = string.Empty;
            string errorCode = string.Empty;
            // The out parameters report a failing field and code, as in UpdateContactInfo.
            OperationStatus operationStatus = context.UpdateCredentials(credentials, out errorFieldName, out errorCode);

            string status = string.Empty;
            // Unauthorized and Inapplicable are not mapped here, unlike in UpdateContactInfo, so
            // they fall through to "Unknown".
            switch (operationStatus)
            {
                case OperationStatus.Failed: status = "Failed"; break;
                case OperationStatus.Successfull: status = "Success"; break;
                case OperationStatus.InputContainsErrors: status = string.Format("{0}|{1}|{2}", operationStatus.ToString(), errorFieldName, errorCode); break;
                default: status = "Unknown"; break;
            }

            return status;
        }

        [RedirectRegistration]
        public ActionResult ProxySettings()
        {            
            ViewBag.Proxy = context.ProxySettings;

            SetPageInfor(pageInfo);
            return View();
        }

        [HttpGet]
        public string DoConnectivityTest()
        {            
            // Reads no input. The model runs the test, and only Failed and Successfull get their
            // own text.
            OperationStatus operationStatus = context.DoConnectivityTest();

            string status = string.Empty;
            switch (operationStatus)
            {
                case OperationStatus.Failed: status = "Failed"; break;
                case OperationStatus.Successfull: status = "Success"; break;
                default: status = "Unknown"; break;
            }

            return status;
        }

        [HttpGet]
        public string DoOnlyInternetTest()
        {            
            // Same text mapping as DoConnectivityTest, but calls the model's internet-only test.
            OperationStatus operationStatus = context.DoOnlyInternetTest();

            string status = string.Empty;
            switch (operationStatus)
            {
                case OperationStatus.Failed: status = "Failed"; break;
                case OperationStatus.Successfull: status = "Success"; break;
                default: status = "Unknown"; break;
            }

            return status;
        }

        [HttpPost]
        public string UpdateProxySettings()
        {            
            // Every underscore is stripped from the port text, so "80__" becomes "80". The value
            // stays a string and is not checked as a number here, and this call needs the
            // PortNumber field to be present.
            var proxyInput = new Proxy
            {
                Password = Request.Form["Password"],
                UserName = Request.Form["UserName"],
                UseProxySettings = Request.Form["UseProxySettings"] == "1" ? true : false,
                ServerAddress = Request.Form["ServerAddress"],
                PortNumber = Request.Form["PortNumber"].Replace("_", ""),
                UseProxyAuthentication = Request.Form["UseProxyAuthentication"] == "1" ? true : false,
                PasswordModified = Request.Form["PasswordModified"] == "1" ? true : false,
            };
           
            string errorMessage = string.Empty;
            // errorMessage is used only for InputContainsErrors; the other branches take their
            // text from the result's ResultCode and Message.
            ProxyTestResult result = context.UpdateProxySettings(proxyInput, out errorMessage);
          
            string status = string.Empty;
            // Failed and Successfull both return "<prefix>|<localized text>". The helper receives
            // the result code plus a "<code> - <message>" string built from the result. The
            // success prefix is the literal "Success", while failure uses the enum name "Failed".
            switch (result.OperationStatus)
            {
                case OperationStatus.Failed: status = string.Format("{0}|{1}", result.OperationStatus.ToString(),  UIHelper.GetLocalizedProxyErrorMessages(result.ResultCode, string.Format("{0} - {1}", result.ResultCode.ToString(), result.Message))); break;
                case OperationStatus.Successfull: status = string.Format("{0}|{1}", "Success", UIHelper.GetLocalizedProxyErrorMessages(result.ResultCode, string.Format("{0} - {1}", result.ResultCode.ToString(), result.Message))); break;
                case OperationStatus.InputContainsErrors: status = string.Format("{0}|{1}", result.OperationStatus.ToString(), errorMessage); break;
                default: status = "Unknown"; break;
            }

            return status;
        }
                
        public ActionResult InitialRegistration()
        {
            // When the model reports that no setup is required, none of the ViewBag values are
            // loaded and the browser goes to the all-cases page instead.
            bool setupRequired = context.IsRegistrationSetupRequired();

            if (setupRequired)
            {
                // Stores a JsonResult object rather than serialized text in ViewBag.
                // EmailLanguageList below holds the same data as a plain list.
                ViewBag.PreferredLanguages = Json(UIHelper.GetLocalizedAllEmailLanguages(), JsonRequestBehavior.AllowGet);

                ViewBag.IsFreshInstallation = context.IsFreshInstallation();
                ViewBag.CustomerInfo = context.CustomerInfo;
                ViewBag.Proxy = context.ProxySettings;
                ViewBag.SystemCreds = context.SystemCreds;
                ViewBag.Preferences = context.PluginPreferences;

                ViewBag.CountryList = GetLocalizedAllCountries();
                ViewBag.EmailLanguageList = GetLocalizedAllEmailLanguages();

                // Replaces the shared pageInfo so this render is marked as the InitialRegistration
                // page instead of Profile.
                pageInfo = new PageInfo() { MainSectionName = string.Empty, SubSectionName = string.Empty, UIPage = UIPages.InitialRegistration };
                SetPageInfor(pageInfo);
            }
            else
            {
                return Redirect(Url.Content("~/Case/AllCases"));
            }
            return View();
        }

        /// <summary>
        /// Thin wrapper over UIHelper that supplies InitialRegistration's email language list.
        /// </summary>
        public List<Container> GetLocalizedAllEmailLanguages()
        {
           return UIHelper.GetLocalizedAllEmailLanguages();
        }

        public List<Container> GetLocalizedAllCountries()
        {
            // Thin wrapper over UIHelper that supplies InitialRegistration's country list.
            return UIHelper.GetLocalizedAllCountries();
        }

        [RedirectRegistration]
        public ActionResult SystemCredential()
        {            
            ViewBag.SystemCreds = context.SystemCreds;

            SetPageInfor(pageInfo);
            return View();
        }

        [HttpPost]
        public string UpdateSystemCreds()
        {
            var isIncludeDeviceInventory = false;
            var systemCredentialInput = new SystemCredential
            {
                UserName = Request.Form["UserName"],
                Password = Request.Form["Password"],
                PasswordModified = Request.Form["PasswordModified"] == "1" ? true : false,

            };

            // Only the exact value "1" turns device inventory on; an absent field leaves it false.
            if (Request.Form["TriggerDeviceInventory"] != null && Request.Form["TriggerDeviceInventory"] == "1")
            {
                isIncludeDeviceInventory = true;
            }

            // The model both stores and tests the credentials. Its result code picks the localized
            // failure message below.
            SystemCredentialTestResult result = context.UpdateSystemCredentials(systemCredentialInput, isIncludeDeviceInventory);

            string status = string.Empty;
            switch (result.OperationStatus)
            {
                case OperationStatus.Failed:
                    string message = UIHelper.GetLocalizedSystemCredentialErrorMessages(result.ResultCode);
                    status = string.Format("{0}|{1}", result.OperationStatus.ToString(), message);
                    break;
                // Success returns the enum name "Successfull", not the "Success" that most actions
                // here send, so client code for this action must match that spelling.
                case OperationStatus.Successfull:
                    status = result.OperationStatus.ToString();
                    break;
                default:
                    status = "Unknown";
                    break;
            }
            return status;
        }

        [RedirectRegistration]
        public ActionResult SmtpSettings()
        {            
            ViewBag.SmtpSettings = context.SmtpSettings;

            SetPageInfor(pageInfo);
            return View();
        }

        [HttpPost]
        public string UpdateSmtpSettings()
        {                    
            // Domain, user name and password are trimmed, so leading or trailing spaces in a
            // password are dropped. Each of these Trim and Replace calls requires its field to be
            // present. Underscores are removed from the port as in UpdateProxySettings.
            var settings = new SmtpSettings
            {
                Domain = Request.Form["Domain"].Trim(),
                Port = Request.Form["Port"].Replace("_", ""),
                UseSmtpAuthentication = Request.Form["UseAuth"] == "1" ? true : false,
                UserName = Request.Form["UserName"].Trim(),
                Password = Request.Form["Password"].Trim(),
                PasswordModified = Request.Form["PasswordModified"] == "1" ? true : false,
                RequireSSL = Request.Form["UseSSL"] == "1" ? true : false,
            };

            // The returned result carries both the status and the result code used to look up a
            // localized failure message.
            var smtpTestResult = context.UpdateSmtpSettings(settings);

            string status = string.Empty;
            switch (smtpTestResult.OperationStatus)
            {
                case OperationStatus.Failed:
                    string message = UIHelper.GetLocalizedSmtpErrorMessages(smtpTestResult.ResultCode);
                    status = string.Format("{0}|{1}", smtpTestResult.OperationStatus.ToString(), message);
                    break;
                // As in UpdateSystemCreds, success is reported with the enum spelling
                // "Successfull".
                case OperationStatus.Successfull:
                    status = smtpTestResult.OperationStatus.ToString();
                    break;
                default:
                    status = "Unknown";
                    break;
            }

            return status;
        }

        public JsonResult LogCollection(string credentialType)
        {            
            var result = new JsonResult();
            var credentials = context.Credentials;
            // Single throws InvalidOperationException when no credential, or more than one, has a
            // type name exactly equal to the argument, using a case-sensitive comparison.
            DiagnosticCredentials credential = credentials.Single(x => x.CredentialType.ToString().Equals(credentialType));

            var cronString = credential.CronString;

            // Filler values for whichever schedule section is not in use, so the client always
            // gets values for both the weekly and the monthly controls. The weekly filler starts
            // with its category name, and the monthly filler ends with it.
            var defaultWeeklyValue = "Weekly|Monday|0|AM";
            var defaultMonthlyValue = "Monday|0|AM|Monthly";

            // PhysicalConnect has no user name or password, so it counts as default only when its
            // cron string equals one fixed expression. Every other type counts as default when
            // both its user name and password are empty.
            if (credentialType == CredentialType.PhysicalConnect.ToString())
            {
                if (cronString == "0 0 0 ? * MON *")
                {
                    result.Data = "DefaultCorn|";
                }
                else
                {
                    result.Data = "NoDefault|";
                }
            }
            else if (string.IsNullOrEmpty(credential.UserName) && string.IsNullOrEmpty(credential.Password))
            {
                result.Data = "DefaultCorn|";
            }
            else
            {
                result.Data = "NoDefault|";
            }
            
            // A null or empty cron string gives, for a default credential,
            // "DefaultCorn|Never|Weekly|Monday|0|AM|Monday|0|AM|Monthly".
            if (string.IsNullOrEmpty(cronString))
            {
                result.Data = result.Data + "Never" + "|" + defaultWeeklyValue + "|" + defaultMonthlyValue;
            }
            else
            {
                // The stored cron string is parsed through CronExpresssionHelper's constructor. A
                // category that is neither Weekly nor Monthly appends nothing, leaving only the
                // prefix.
                var formData = GetDataFromCronString(cronString);
                if (formData.Category == ScheduleCategory.Weekly)
                {
                    // Weekly layout: category, week period, day, time and AM/PM, followed by the
                    // four monthly filler values.
                    result.Data = result.Data + formData.Category.ToString() + "|" + formData.ScheduleWeekPeriod.ToString() + "|" + formData.Day.ToString() + "|" + formData.Time + "|" + formData.AMPM.ToString() + "|" + defaultMonthlyValue;
                }
                if (formData.Category == ScheduleCategory.Monthly)
                {
                    // Monthly layout: category, then the four weekly filler values, then day
                    // position, day, time, AM/PM and month period.
                    result.Data = result.Data + formData.Category.ToString() + "|" + defaultWeeklyValue + "|" + formData.DayPosition.ToString() + "|" + formData.Day.ToString() + "|" + formData.Time + "|" + formData.AMPM.ToString() + "|" + formData.ScheduleMonthPeriod;
                }
            }

            // Needed so a GET request can receive this JSON, since MVC refuses JSON for GET
            // otherwise.
            result.JsonRequestBehavior = JsonRequestBehavior.AllowGet;

            return result;
        }

        public string GetNextStartDate(string credentialType)
        {
            string nextStartDate = string.Empty;
            // The next run is computed from the schedule fields in the current request's form, in
            // the same way UpdateCredentials builds its schedule. The result is "Success|<next
            // trigger time>", using the helper's text.
            string cronString = ConstructCronString();
            nextStartDate = CronExpresssionHelper.GetNextTriggerTime(cronString);
            return string.Format("Success|{0}",nextStartDate);
        }

        private bool IsLogFrequencyChanged(string credentialType, string cronString)
        {
            var credentials = context.Credentials;
            // Single throws when the model holds no credential, or several, of this type, so
            // UpdateCredentials stops before the model is called.
            DiagnosticCredentials credential = credentials.Single(x => x.CredentialType.ToString().Equals(credentialType));

            if (credential != null)
            {
                // The comparison is exact and case-sensitive: any textual difference from the
                // stored cron string, even one that means the same schedule, counts as a change.
                if (!credential.CronString.Equals(cronString))
                {
                    return true;
                }
            }

            return false;
        }

        private string ConstructCronString()
        {
            // logType picks the schedule kind. Any value other than the two recognised names
            // returns an empty string, the same form that LogCollection shows as "Never".
            var logType = Request.Form["logType"];
            CronExpresssionHelper cronExpressionHelper = new CronExpresssionHelper();

            if (logType.Equals("LogPeriodWeekly"))
            {
                // The hour comes from WeekTime. Convert.ToInt32 gives 0 for a missing field and
                // throws FormatException for non-numeric text.
                var weekTime = Convert.ToInt32(Request.Form["WeekTime"]);
                WeekPeriod weekType;
                // Each TryParse leaves the enum's zero value when the text does not parse, so a
                // bad field selects that member instead of failing.
                Enum.TryParse(Request.Form["weekType"], out weekType);  

                DayOfWeek weekDay;
                Enum.TryParse(Request.Form["WeekDay"], out weekDay);
            
                Meridiem weekTimeType;
                Enum.TryParse(Request.Form["WeekTimeType"], out weekTimeType);
                
                var dateTime = DateTime.Now;
                
                // Today's date only carries the hour, and minutes and seconds are zero. The hour
                // must be 0 to 23, or the DateTime constructor throws ArgumentOutOfRangeException.
                DateTime weeklyDateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, weekTime, 0, 0);

                // The monthly-only arguments are given fixed values, First and Month, in the
                // weekly case.
                return cronExpressionHelper.GetCronExpression(ScheduleCategory.Weekly, weeklyDateTime, weekTimeType, weekDay, MonthlyDayPosition.First, MonthPeriod.Month, weekType);        
            }
            else if (logType.Equals("LogPeriodMonthly"))
            {
               // Same hour handling as the weekly branch: a missing MonthTime gives hour 0, and an
               // hour outside 0 to 23 makes the DateTime constructor throw.
               var monthTime = Convert.ToInt32(Request.Form["MonthTime"]);
                var monthdateTime = DateTime.Now;
               DateTime monthlyDateTime = new DateTime(monthdateTime.Year, monthdateTime.Month, monthdateTime.Day, monthTime, 0, 0);

               DayOfWeek monthDay;
               Enum.TryParse(Request.Form["MonthDay"], out monthDay);

               Meridiem monthTimeType;
               Enum.TryParse(Request.Form["MonthTimeType"], out monthTimeType);
            

               MonthPeriod monthType;
               Enum.TryParse(Request.Form["MonthRange"], out monthType);

               MonthlyDayPosition dayType;
               // The form key is read as "MothlyDayType", so the posted field must use exactly
               // that spelling or the day position falls back to the enum's zero value.
               Enum.TryParse(Request.Form["MothlyDayType"], out dayType);

               // The week period is passed as its default value in the monthly case.
               return cronExpressionHelper.GetCronExpression(ScheduleCategory.Monthly, monthlyDateTime, monthTimeType, monthDay, dayType, monthType, default(WeekPeriod));        
            }
          return string.Empty;
        }

        private CronExpresssionHelper GetDataFromCronString(string cronStr)
        {
            // Creates a helper parsed from the cron string. LogCollection then reads Category,
            // Day, Time, AMPM and the period fields from it.
            return new CronExpresssionHelper(cronStr);
        }
    }
}
