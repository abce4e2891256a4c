using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Brinotec.Client.Infrastructure.InteractionRequest
{
    /// <summary>
    /// Pended and Confirmed are set independently, so callers should check Pended first.
    /// </summary>
    public class PendingConfirmation : Confirmation
    {
		//this property will be set true if user clicks pending button in confirmation window which has three buttons - Pending, cancel and OK
        public bool Pended { get; set; } 
    }
}
