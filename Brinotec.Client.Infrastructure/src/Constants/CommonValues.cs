/*
 * Holds one minimum date as text, in month/day/year order.
 */
namespace Brinotec.Client.Infrastructure.Constants
{
    public class CommonValues
    {
        public const string MinDateTimeString = "12/31/1870";
    }
}
