/*
 * Records tracking data tying user, facility and patient identifiers to a controller, its
 * description and an action.
 */
namespace Brinotec.Infrastructure.Service
{
    public interface IBusaTrackingService
    {
        void SetBusaTracking(string userIen, string facilityIen, string patientIen, string controllerName,
                             string controllerDescription, string action);
    }
}
