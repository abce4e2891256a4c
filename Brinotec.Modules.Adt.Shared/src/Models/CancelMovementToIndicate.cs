namespace Brinotec.Modules.Adt.Models
{
	/// <summary>
	/// The movement a CancelMovement message reverses, by its MAS movement transaction type:
	/// cancelling the admission removes the stay, cancelling the discharge reopens it.
	/// </summary>
	public enum CancelMovementToIndicate
	{
		Admission = 1,
		Discharge = 3
	}
}
