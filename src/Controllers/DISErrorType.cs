/*
 * Names the kinds of failure, most after exception types and the rest after unavailable services
 * or an invalid installation.
 */
namespace Torritix.Services.PHome.Web.Controllers
{
    public enum DISErrorType
    {
        MessageSecurityException,
        EndpointNotFoundException,
        ObjectDisposedException,
        InvalidOMEInstallation,
        WCGServerUnavailable,
        WarrantyServiceUnavailable,
        CaseServiceUnavailable,
        FaultException,
        Exception
    }
}
