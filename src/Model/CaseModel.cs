/*
 * Passes the case list and the connectivity test to the shared service client. Each read of Cases
 * makes a new service call.
 */
using System.Collections.Generic;
using Torritix.Services.PHome.Web.Model.PluginService;

namespace Torritix.Services.PHome.Web.Model
{
    public class CaseModel
    {
        public IEnumerable<CaseOverview> Cases
        {
            get { return LocalizationModel.Service.GetAllCases(); }
        }

        public OperationStatus DoConnectivityTest()
        {
            return LocalizationModel.Service.DoConnectivityTest();
        }
    }
}
