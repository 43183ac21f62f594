namespace Torritix.Services.PHome.Common.Enums
{
    /// <summary>
    /// Names of the values under the product's registry key (LocalizationModel.RegistryKeyPath).
    /// </summary>
    public enum RegistryEntry
    {
        REG_INSTALLED_BINARY_PATH,
        ServiceLoggingLocation,
        UILanguage
    }

    public enum EntitlementType
    {
        UNKNOWN,
        NONE,
        BASIC,
        PRO,
        EXPIRED,
        INVALID
    }

    public enum ProgressDetail
    {
        NONE,
        SA_100,
        SA_102,
        SA_103,
        SA_104,
        SA_105,
        SA_106,
        DIAGNOSTICS_INSTALL_PROGRESS
    }
}
