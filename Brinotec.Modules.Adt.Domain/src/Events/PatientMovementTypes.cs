/*
 * Integer codes for six kinds of patient movement, held as compile-time constants numbered 1 to 6.
 */
namespace Brinotec.Modules.Adt.Domain.Events
{
    public class PatientMovementTypes
    {
        public const int Admission = 1;
        public const int WardTransfer = 2;
        public const int Discharge = 3;
        public const int CheckInLodger = 4;
        public const int CheckOutLodger = 5;
        public const int ServiceTransfer = 6;
    }
}
