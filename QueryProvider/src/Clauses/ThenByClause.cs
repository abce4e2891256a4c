namespace QueryProvider.Clauses
{
    /// <summary>
    /// Represents the then-by portion of the $orderby clause.
    /// </summary>
    public class ThenByClause : OrderByClause
    {
        /// <summary>
        /// Initializes a new instance of the ThenByClause class.
        /// </summary>
        /// <param name="propertyName">The property name to use ordering</param>
        public ThenByClause(string propertyName)
            : this(propertyName, OrderByDirection.Ascending)
        {
        }

        /// <summary>
        /// Initializes a new instance of the ThenByClause class.
        /// </summary>
        /// <param name="propertyName">The property name to use ordering</param>
        /// <param name="direction">The direction to use for the ordering</param>
        public ThenByClause(string propertyName, OrderByDirection direction)
            : base(QueryClauseType.ThenBy, propertyName, direction)
        {
        }
    }
}
