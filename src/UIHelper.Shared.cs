/*
 * Holds UIHelper's shared state and the enum-to-text lookups for case status, entitlement and
 * progress details. The static constructor runs once, before the first use of any UIHelper member
 * in either partial file. It creates languageContext and derives path, the localization assembly
 * folder that the resource-set methods rely on. The lookups here read compiled resource properties
 * directly. They fall back to the enum name or the input string when no mapping applies or a
 * lookup throws.
 */
using System;
using System.Resources;
using Torritix.Services.PHome.Common.Enums;
using Torritix.Services.PHome.Web.Model;
using Torritix.Services.PHome.Web.Model.PluginService;
using Torritix.Services.PHome.Localization.UI;

namespace Torritix.Services.PHome.Web
{
    public static partial class UIHelper
    {
        /// <summary>
        /// Public mutable statics shared by every request, so reassigning them changes the lookups
        /// for all callers.
        /// </summary>
        public static LocalizationModel languageContext = null;
        public static string path = string.Empty;

        /// <summary>
        /// If anything here throws, type initialization fails and every later UIHelper call throws
        /// TypeInitializationException.
        /// </summary>
        static UIHelper()
        {
            languageContext = new LocalizationModel();
            path = languageContext.GetValueFromRegistry(RegistryEntry.REG_INSTALLED_BINARY_PATH);
            // Maps the installed bin folder to the web root's bin folder, so C:\App\bin becomes
            // C:\App\wwwroot\bin. Replace changes every occurrence of \bin, not just the last one.
            path = path.Replace("\\bin", "\\wwwroot\\bin");
        }

        /// <summary>
        /// Returns the localized label for a case status. Any status not listed, or a resource
        /// lookup that throws, yields the enum name instead. For example, REOPEN yields the REOPEN
        /// resource text.
        /// </summary>
        public static string GetLocalizedCaseStatus(CaseStatus caseStatus)
        {
            string localizedStatus = string.Empty;
            try
            {
                switch (caseStatus)
                {
                    case CaseStatus.CUSTOMER_DEFERRED:
                        localizedStatus = Localization.Types.CaseStatus.CUSTOMER_DEFERRED;
                        break;
                    case CaseStatus.IN_PROGRESS:
                        localizedStatus = Localization.Types.CaseStatus.IN_PROGRESS;
                        break;
                    case CaseStatus.OPEN:
                        localizedStatus = Localization.Types.CaseStatus.OPEN;
                        break;
                    case CaseStatus.SUBMITTED:
                        localizedStatus = Localization.Types.CaseStatus.SUBMITTED;
                        break;

                    case CaseStatus.NO_CASE:
                        localizedStatus = Localization.Types.CaseStatus.NO_CASE;
                        break;
                    case CaseStatus.REOPEN:
                        localizedStatus = Localization.Types.CaseStatus.REOPEN;
                        break;
                    // New CaseStatus members land here and show their raw name until a case is
                    // added for them.
                    default:
                        localizedStatus = caseStatus.ToString();
                        break;
                }
            }
            catch (Exception)
            {
                localizedStatus = caseStatus.ToString();
            }

            return localizedStatus;
        }


        /// <summary>
        /// Builds the name and tooltip for an entitlement type. BASIC and PRO get an empty tooltip,
        /// the other listed types get a tooltip resource, and unlisted values get their enum name
        /// with an empty tooltip.
        /// </summary>
        public static EntitlementInfo GetLocalizedEntitlementInfo(EntitlementType entitlementType)
        {
            // Starts with a null name and tooltip, which the switch fills in.
            EntitlementInfo entitlementInfo = new EntitlementInfo();
            try
            {
                switch (entitlementType)
                {
                    case EntitlementType.BASIC:
                        entitlementInfo.EntitlementName = Localization.Types.EntitlementTypes.BASIC_SUPPORT;
                        entitlementInfo.EntitlementTooltip = string.Empty;
                        break;
                    case EntitlementType.EXPIRED:
                        entitlementInfo.EntitlementName = Localization.Types.EntitlementTypes.EXPIRED_WARRANTY;
                        entitlementInfo.EntitlementTooltip = Localization.Types.EntitlementTooltip.EXPIRED_WARRANTY;
                        break;
                    case EntitlementType.INVALID:
                        entitlementInfo.EntitlementName = Localization.Types.EntitlementTypes.INVALID_SERVICE_TAG;
                        entitlementInfo.EntitlementTooltip = Localization.Types.EntitlementTooltip.INVALID_SERVICE_TAG;
                        break;
                    case EntitlementType.NONE:
                        entitlementInfo.EntitlementName = Localization.Types.EntitlementTypes.NO_WARRANTY;
                        entitlementInfo.EntitlementTooltip = Localization.Types.EntitlementTooltip.NO_WARRANTY; 
                        break;
                    case EntitlementType.PRO:
                        entitlementInfo.EntitlementName = Localization.Types.EntitlementTypes.PRO_SUPPORT;
                        entitlementInfo.EntitlementTooltip = string.Empty;
                        break;
                    case EntitlementType.UNKNOWN:
                        entitlementInfo.EntitlementName = Localization.Types.EntitlementTypes.UNKNOWN;
                        entitlementInfo.EntitlementTooltip = Localization.Types.EntitlementTooltip.UNKNOWN; 
                        break;
                    default:
                        entitlementInfo.EntitlementName = entitlementType.ToString();
                        entitlementInfo.EntitlementTooltip = string.Empty;
                        break;
                }
            }
            catch (Exception)
            {
                // Only the name is reset here. The tooltip keeps whatever was assigned before the
                // throw, which is null if the name lookup failed.
                entitlementInfo.EntitlementName = entitlementType.ToString();
            }
            return entitlementInfo;
        }

        /// <summary>
        /// Repeats the name mapping of GetLocalizedEntitlementInfo, so a new entitlement type needs
        /// a case in both methods.
        /// </summary>
        public static string GetLocalizedEntitlementType(EntitlementType entitlementType)
        {
            string localizedType = string.Empty;
            try
            {
                switch (entitlementType)
                {
                    case EntitlementType.BASIC:
                        localizedType = Localization.Types.EntitlementTypes.BASIC_SUPPORT;
                        break;
                    case EntitlementType.EXPIRED:
                        localizedType = Localization.Types.EntitlementTypes.EXPIRED_WARRANTY;
                        break;
                    case EntitlementType.INVALID:
                        localizedType = Localization.Types.EntitlementTypes.INVALID_SERVICE_TAG;
                        break;
                    case EntitlementType.NONE:
                        localizedType = Localization.Types.EntitlementTypes.NO_WARRANTY;
                        break;
                    case EntitlementType.PRO:
                        localizedType = Localization.Types.EntitlementTypes.PRO_SUPPORT;
                        break;
                    case EntitlementType.UNKNOWN:
                        localizedType = Localization.Types.EntitlementTypes.UNKNOWN;
                        break;
                    default:
                        localizedType = entitlementType.ToString();
                        break;
                }
            }
            catch (Exception)
            {
                localizedType = entitlementType.ToString();
            }
            return localizedType;
        }

        /// <summary>
        /// Translates a progress detail given as an enum member name. Anything that does not parse,
        /// null included, comes back unchanged.
        /// </summary>
        public static string GetLocalizedProgressDetail(string progressDetailStringValue)
        {
            // Starting from the input means every path that finds no match returns the input as
            // given.
            string localizedMessage = progressDetailStringValue;
            try
            {
                // NONE is only the initial value of the out variable; TryParse overwrites it.
                ProgressDetail progressDetail = ProgressDetail.NONE;
                // TryParse is case-sensitive here and also accepts numeric strings. So "SA_102"
                // maps, but "sa_102" is returned as is.
                if (Enum.TryParse<ProgressDetail>(progressDetailStringValue, out progressDetail))
                {
                    switch (progressDetail)
                    {
                        case ProgressDetail.SA_102:
                            localizedMessage = Localization.Types.ProgressErrorCode.SA_102;
                            break;
                        case ProgressDetail.SA_103:
                            localizedMessage = Localization.Types.ProgressErrorCode.SA_103;
                            break;
                        case ProgressDetail.SA_104:
                            localizedMessage = Localization.Types.ProgressErrorCode.SA_104;
                            break;
                        // SA_100 draws on ProgressDetails rather than ProgressErrorCode, as does
                        // DIAGNOSTICS_INSTALL_PROGRESS.
                        case ProgressDetail.SA_100:
                            localizedMessage = Localization.Types.ProgressDetails.TROUBLESHOOTING_STARTED;
                            break;
                        case ProgressDetail.DIAGNOSTICS_INSTALL_PROGRESS:
                            localizedMessage = Localization.Types.ProgressDetails.DIAGNOSTICS_INSTALL_PROGRESS;
                            break;
                        case ProgressDetail.SA_105:
                            localizedMessage = Localization.Types.ProgressErrorCode.SA_105;
                            break;
                        case ProgressDetail.SA_106:
                            localizedMessage = Localization.Types.ProgressErrorCode.SA_106;
                            break;
                        // Parsed members without a case of their own, such as NONE, return the
                        // original string.
                        default:
                            localizedMessage = progressDetailStringValue.ToString();
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // A resource lookup failure also returns the input. A null input cannot reach this
                // point, because TryParse rejects it before the switch.
                localizedMessage = progressDetailStringValue.ToString();
            }
            return localizedMessage;
        }


    }
}
