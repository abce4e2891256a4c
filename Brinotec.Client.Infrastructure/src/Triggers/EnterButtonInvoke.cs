using System.Windows.Input;

namespace Brinotec.Client.Infrastructure.Triggers
{
	/// <summary>
	/// Behavior applies to a button and allows the button to user the Enter key for invoking it's click functionality
	/// </summary>
	public class EnterButtonInvoke : KeyboardButtonInvoke
	{
		public EnterButtonInvoke()
		{
			Key = Key.Enter;
			// Only Control is compared in Invoke, so Shift+Enter still fires.
			ModifierKey = ModifierKeys.None;
		}}}
