/*
 * Base for query clauses: records the clause kind at construction, and BuildCommand hands the
 * given builder back unchanged unless overridden.
 */
using System.Text;

namespace QueryProvider.Clauses
{
    public class QueryClause
    {
        protected QueryClause(QueryClauseType clauseType)
        {
            this.ClauseType = clauseType;
        }

        public QueryClauseType ClauseType { get; protected set; }
        public virtual StringBuilder BuildCommand(StringBuilder sb)
        {
            return sb;
        }
    }
}
