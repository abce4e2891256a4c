/*
 * Declares a public class named Options with no members.
 */
namespace Brinotec.Infrastructure.Constants
{
    public class Options
    {
    }
}
