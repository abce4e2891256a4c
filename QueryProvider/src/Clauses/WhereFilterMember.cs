/*
 * Common abstract base for filter operands; it carries no state itself.
 */
namespace QueryProvider.Clauses
{
    public abstract class WhereFilterMember
    {
        protected WhereFilterMember()
        {
        }
    }
}
