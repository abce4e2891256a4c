using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.ViewModels
{
    /// <summary>
    /// The MAS movement types the discharge screen tells apart (the ids of MasMovementType).
    /// </summary>
    public enum MovementTypeFilter : long
    {
        TransferOut = MasMovementType.TransferOut,
        Death = MasMovementType.Death
    }
}
