namespace QueryProvider.Clauses
{
    /// <summary>
    /// Enumeration of the query clause types.
    /// </summary>
    public enum QueryClauseType
    {
        /// <summary>
        /// $count clause.
        /// </summary>
        Count,

        /// <summary>
        /// $groupby clause.
        /// </summary>
        GroupBy,

        /// <summary>
        /// $orderby clause.
        /// </summary>
        OrderBy,

        /// <summary>
        /// $skip clause.
        /// </summary>
        Skip,

        /// <summary>
        /// $top clause.
        /// </summary>
        Take,

        /// <summary>
        /// $orderby additional sort criteria clause.
        /// </summary>
        ThenBy,

        /// <summary>
        /// $filter clause.
        /// </summary>
        Where
    }
}
