namespace QueryProvider.Clauses
{
    /// <summary>
    /// Enumeration for the order-by direction.
    /// </summary>
    public enum OrderByDirection
    {
        /// <summary>
        /// Ascending order
        /// </summary>
        Ascending,

        /// <summary>
        /// Descending order
        /// </summary>
        Descending
    }
}
