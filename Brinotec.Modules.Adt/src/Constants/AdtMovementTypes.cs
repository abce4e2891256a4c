/*
 * Gives each movement kind a string code from "1" to "7"; the codes are strings, so compare them
 * with string equality, not as numbers.
 */
namespace Brinotec.Modules.Adt.Constants
{
    public class AdtMovementTypes
    {
        public const string Admission = "1";
        public const string Transfer = "2";
        public const string Discharge = "3";
        public const string CheckInLodger = "4";
        public const string CheckOutLodger = "5";
        public const string SpecialtyTransfer = "6";
        public const string NonMovement = "7";
    }
}
