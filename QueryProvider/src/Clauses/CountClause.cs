namespace QueryProvider.Clauses
{
    /// <summary>
    /// Represents the $count clause.
    /// </summary>
    public class CountClause : QueryClause
    {
        /// <summary>
        /// Carries no data; only the clause type marks it.
        /// </summary>
        public CountClause()
            : base(QueryClauseType.Count)
        {
        }
    }
}
