namespace Brinotec.Infrastructure.Constants
{
    /// <summary>
    /// List of named queries with Web API
    /// </summary>
    /// <remarks>
    /// Use IQuery.Execute call in repository classes to reference these
    /// </remarks>
    public class QueryNames
    {
        /// <summary>
        /// Custom query to get all access blocks from CORE configuration
        /// </summary>
        public const string GetConfigAccessBlocks = "GetConfigAccessBlocks";

        /// <summary>
        /// Custom query to get all access blocks in a date range
        /// </summary>
        public const string GetAccessBlocks = "GetAccessBlocks";

        /// <summary>
        /// Custom query to get all available slots
        /// </summary>
        public const string GetAvailableSlots = "GetAvailableSlots";
    }
}
