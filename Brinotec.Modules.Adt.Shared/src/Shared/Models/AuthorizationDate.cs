/*
 * Number of beds of one bed type authorized as of a given date, keyed by a string ID.
 */
namespace Brinotec.Modules.Adt.Shared.Models
{
    using Brinotec.Common;
    using System;

    public class AuthorizationDate : Model<string>
    {
        #region Properties

        public DateTime DateOfAuthorization { get; set; }
        public AuthorizationDateBedType BedType { get; set; }
        public int NumberOfBeds { get; set; }

        #endregion Properties
    }
}
