using System.Collections.Generic;
using System.Linq;
using Brinotec.Infrastructure.Domain;
using Brinotec.Infrastructure.Service;

namespace Brinotec.Common.Domain 
{
    /// <summary>
    /// Authenticated User represents the database user logged in to the web application.
    /// </summary>
    public class AuthenticatedUser : Entity<long>
    {
        private IList<string> secondaryMenus;
        private IList<string> keys;

        /// <summary>
        /// Constructs a new instance of the AutheticatedUser object. 
        /// </summary>
        public AuthenticatedUser()
        {
            // Backing lists start empty so the copying getters and GetRoles work on a new user
            // before any menus or keys are set.
            secondaryMenus = new List<string>();
            keys = new List<string>();
            AccessibleDivisions = new List<AccessibleDivision>();
        }

        /// <summary>
        /// Gets or sets a name for the user.
        /// </summary>
        public virtual string Name { get; set; }

        /// <summary>
        /// Gets or sets the primary menu associated with the user.
        /// </summary>
        public virtual string PrimaryMenu { get; set; }

        /// <summary>
        /// Gets or sets the timestamp when the user can log in again after having a locked account. Normally derived from
        /// system time + configured time interval. 
        /// </summary>
        public virtual long? LockTime { get; set; }

        /// <summary>
        /// Gets or sets the social security number for the user. Stored here for easy association.
        /// </summary>
        public virtual string SSN { get; set; }

        /// <summary>
        /// Gets or sets a list of additional menus used for many-to-many lookup with user and its menus.
        /// </summary>
        public virtual List<string> SecondaryMenus
        {
            // Returns a fresh copy on every get, so adding to or removing from the returned list
            // never changes the user's menus; assign a whole list through the setter instead.
            get { return secondaryMenus.ToList(); }
            set { secondaryMenus = value; }
        }

        /// <summary>
        /// Gets or sets a set of keys
        /// </summary>
        public virtual List<string> Keys
        {
            // Copy on read, like SecondaryMenus: edits to the returned list are lost unless the
            // list is assigned back.
            get { return keys.ToList(); }
            set { keys = value; }
        }

        /// <summary>
        /// Gets or sets the divisions the user is accessible to.
        /// </summary>
        public virtual IList<AccessibleDivision> AccessibleDivisions { get; set; }

        /// <summary>
        /// Gets the roles for the user based on the underlying user menus and keys using the role mapping service.
        /// </summary>
        /// <param name="roleMapping">The role mapping service which translates user menus and keys into roles.</param>
        /// <returns>A list of roles.</returns>
        public virtual IEnumerable<string> GetRoles(IRoleMappingService roleMapping)
        {
            // Union drops duplicates, so a primary menu also listed as secondary is passed once. A
            // null PrimaryMenu is still added as a null entry.
            return roleMapping.GetRolesForUser(SecondaryMenus.Union(new[] {PrimaryMenu}), Keys);
        }
    }
}
