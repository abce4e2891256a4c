namespace QueryProvider.Clauses
{
    /// <summary>
    /// Represents the $top clause.
    /// </summary>
    public class TakeClause : QueryClause
    {
        /// <summary>
        /// Initializes a new instance of the TakeClause class.
        /// </summary>
        /// <param name="size">The number of elements to take.</param>
        public TakeClause(int size)
            : base(QueryClauseType.Take)
        {
            // Zero is allowed, giving a clause that requests no rows.
            if (size < 0)
            {
                throw new System.ArgumentOutOfRangeException("size", "The take size must be zero or greater");
            }

            this.Size = size;
        }

        /// <summary>
        /// Gets the number of elements to take.
        /// </summary>
        public int Size { get; private set; }
    }
}
