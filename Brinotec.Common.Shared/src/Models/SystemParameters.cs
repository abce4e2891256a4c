namespace Brinotec.Common.Models
{
    /// <summary>
    /// The kernel system parameters (row 1).
    /// </summary>
    public class SystemParameters : Model<long>
    {
        /// <summary>
        /// Seconds of inactivity before a session locks.
        /// </summary>
        public long LockOutTime { get; set; }
    }
}
