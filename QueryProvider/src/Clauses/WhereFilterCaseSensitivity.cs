namespace QueryProvider.Clauses
{
    /// <summary>
    /// Enumeration of the case sensitivity.
    /// </summary>
    public enum WhereFilterCaseSensitivity
    {
        /// <summary>
        /// None means the field is compared as it is, with no ToUpper or ToLower applied.
        /// </summary>
        None,
        ToUpper,
        ToLower,
    }
}
