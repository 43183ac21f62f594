/*
 * Lists the top-level pages of the user interface and, separately, the sub-pages of the profile
 * section.
 */
namespace Torritix.Services.PHome.Web
{
    public enum UIPages
    {
        Dashboard,
        About,
        Profile,
        TestReport,
        Help,
        Device,
        Cases,
        CloudUI,
        Error
        ,InitialRegistration
    }

    public enum ProfilePages
    {
        Preferences,
        Troubleshooting,
        ContactInformation,
        ProxySettings,
        SystemCreds,
        SmtpSettings
    }
}
