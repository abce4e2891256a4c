/*
 * Count of authorized beds effective on a date, keyed by a string ID, with no bed type.
 */
namespace Brinotec.Modules.Adt.Shared.Models
{
    using System;
    using Brinotec.Common;

    public class AuthorizedBeds : Model<string>
    {
        #region Properties
        public DateTime AuthorizedBedsDate { get; set; }
        public int NumberOfAuthorizedBeds { get; set; }

        #endregion Properties
    }
}
