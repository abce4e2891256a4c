using Brinotec.Infrastructure.Domain;

namespace Brinotec.Common.Domain
{
    /// <summary>
    /// Represents a division that a specific person is able to access.
    /// </summary>
    public class AccessibleDivision : Entity<string>
    {
        /// <summary>
        /// Gets or sets the devision that the user has access to.
        /// </summary>
        public virtual Institution Division { get; set; }

        /// <summary>
        /// Gets or sets the authenticated user, that has access to the division.
        /// </summary>
        public virtual AuthenticatedUser Person { get; set; }

        /// <summary>
        /// Gets or sets whether this division should be the default division for this user in the application.
        /// </summary>
        public virtual bool Default { get; set; }
    }
}
