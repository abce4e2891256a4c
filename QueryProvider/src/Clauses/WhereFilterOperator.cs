namespace QueryProvider.Clauses
{
    /// <summary>
    /// Enumeration for the filter operator.
    /// </summary>
    public enum WhereFilterOperator
    {
        /// <summary>
        /// Equality operator.
        /// </summary>
        Equals,

        /// <summary>
        /// Inequality operator.
        /// </summary>
        NotEquals,

        /// <summary>
        /// Greater than operator
        /// </summary>
        GreaterThan,

        /// <summary>
        /// Less than operator.
        /// </summary>
        LessThan,

        /// <summary>
        /// Greater than or equal to operator.
        /// </summary>
        GreaterThanOrEqualTo,

        /// <summary>
        /// Less than or equal to operator.
        /// </summary>
        LessThanOrEqualTo,

        /// <summary>
        /// The startswith string comparison opearator.
        /// </summary>
        StartsWith,

        /// <summary>
        /// The endswith string comparison operator.
        /// </summary>
        EndsWith,

        /// <summary>
        /// The contains string comparison operator.
        /// </summary>
        Contains
    }
}
