using Brinotec.Modules.Adt.Models;

namespace Brinotec.Modules.Adt.Domain
{
    /// <summary>
    /// The CancelMovement transaction that cancels the admission itself; any other value
    /// cancels the discharge.
    /// </summary>
    public static class CancelTransaction
    {
        public const int Cancel = (int)CancelMovementToIndicate.Admission;
    }
}
