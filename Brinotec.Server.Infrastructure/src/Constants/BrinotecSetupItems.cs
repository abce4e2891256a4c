/*
 * Declares a public class that has no members.
 */
namespace Brinotec.Infrastructure.Constants
{
    public class BrinotecSetupItems
    {
    }
}
