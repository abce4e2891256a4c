namespace QueryProvider.Clauses
{
    /// <summary>
    /// Represents the $orderby clause.
    /// </summary>
    public class OrderByClause : QueryClause
    {
        /// <summary>
        /// Initializes a new instance of the OrderByClause class.
        /// </summary>
        /// <param name="propertyName">The property name to use ordering</param>
        public OrderByClause(string propertyName)
            : this(propertyName, OrderByDirection.Ascending)
        {
        }

        /// <summary>
        /// Initializes a new instance of the OrderByClause class.
        /// </summary>
        /// <param name="propertyName">The property name to use ordering</param>
        /// <param name="direction">The direction to use for the ordering</param>
        public OrderByClause(string propertyName, OrderByDirection direction)
            : this(QueryClauseType.OrderBy, propertyName, direction)
        {
        }

        /// <summary>
        /// Initializes a new instance of the OrderByClause class.
        /// </summary>
        /// <param name="clauseType">The type of clause to create</param>
        /// <param name="propertyName">The property name to use ordering</param>
        /// <param name="direction">The direction to use for the ordering</param>
        protected OrderByClause(QueryClauseType clauseType, string propertyName, OrderByDirection direction)
        : base(clauseType)
        {
            // Shared by OrderBy and ThenBy. The clause type passed in separates the primary sort
            // from later sort keys, while the name and direction are validated the same way for
            // both.
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new System.ArgumentException("The order-by property must be specified", "propertyName");
            }

            this.PropertyName = propertyName;
            this.Direction = direction;
        }

        /// <summary>
        /// Gets the order-by direction to use.
        /// </summary>
        public OrderByDirection Direction { get; private set; }

        /// <summary>
        /// Gets the property name to use ordering.
        /// </summary>
        public string PropertyName { get; private set; }
    }
}
