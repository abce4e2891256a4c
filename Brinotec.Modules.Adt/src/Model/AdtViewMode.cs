/*
 * Adt display modes, numbered implicitly from ADS at 0 to Order at 8.
 */
namespace Brinotec.Modules.Adt.Model
{
    public enum AdtViewMode
    {
        ADS,
        WardBeds,
        Service,
        Provider,
        List,
        DaySurgery,
        DischargeList,
        IncompleteChart,
        Order
    }
}
