namespace QueryProvider.Clauses
{
    /// <summary>
    /// Represents the $groupby clause.
    /// </summary>
    public class GroupByClause : QueryClause
    {
        /// <summary>
        /// Initializes a new instance of the GroupByClause class.
        /// </summary>
        /// <param name="propertyName">The property name to use grouping</param>
        public GroupByClause(string propertyName)
            : base(QueryClauseType.GroupBy)
        {
            // A null or empty name throws, so a GroupByClause always holds a property name.
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new System.ArgumentException("The group-by property must be specified", "propertyName");
            }

            this.PropertyName = propertyName;
        }

        /// <summary>
        /// Gets the property name.
        /// </summary>
        public string PropertyName { get; private set; }
    }
}
