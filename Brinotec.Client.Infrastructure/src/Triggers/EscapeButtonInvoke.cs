using System.Windows.Input;

namespace Brinotec.Client.Infrastructure.Triggers
{
	/// <summary>
	/// Behavior applies to a button and allows the button to user the Escape key for invoking it's click functionality
	/// </summary>
	public class EscapeButtonInvoke : KeyboardButtonInvoke
	{
		public EscapeButtonInvoke()
		{
			// Escape is the trigger key; the modifier match is checked by the base class Invoke.
			Key = Key.Escape;
		}}}
