/*
 * Fetches the cloud UI settings once, on construction; later changes on the service side aren't
 * seen.
 */
using Torritix.Services.PHome.Web.Model.Models;

namespace Torritix.Services.PHome.Web.Model
{
    public class CloudUIModel
    {
        public CloudUIInfo CloudUIInfo { get; private set; }

        public CloudUIModel()
        {
            CloudUIInfo = LocalizationModel.Service.GetCloudUIInfo();
        }
    }
}
