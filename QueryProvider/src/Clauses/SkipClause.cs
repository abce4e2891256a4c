namespace QueryProvider.Clauses
{
    /// <summary>
    /// Represents the $skip clause.
    /// </summary>
    public class SkipClause : QueryClause
    {
        /// <summary>
        /// Initializes a new instance of the SkipClause class.
        /// </summary>
        /// <param name="size">The number of elements to skip.</param>
        public SkipClause(int size)
            : base(QueryClauseType.Skip)
        {
            // Zero is allowed, giving a clause that skips nothing.
            if (size < 0)
            {
                throw new System.ArgumentOutOfRangeException("size", "The skip size must be zero or greater");
            }

            this.Size = size;
        }

        /// <summary>
        /// Gets the number of elements to skip.
        /// </summary>
        public int Size { get; private set; }
    }
}
