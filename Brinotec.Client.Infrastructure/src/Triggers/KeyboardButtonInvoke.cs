using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Brinotec.Client.Infrastructure.Triggers
{
	/// <summary>
	/// Allows a defined key to be pressed while a given <see cref="ModifierKey"/> is pressed to have the target button <see cref="ButtonBase.OnClick()"/> execution trigger.  
	/// </summary>
	public class KeyboardButtonInvoke : TargetedTriggerAction<ButtonBase>
	{
		#region Properties

		/// <summary>
		/// Get\set the key to indicate the target button's click action should be triggered.
		/// </summary>
		public Key Key
		{
			get { return (Key) GetValue(KeyProperty); }
			set { SetValue(KeyProperty, value); }
		}

		/// <summary>
		/// Key XAML property
		/// </summary>
		public static readonly DependencyProperty KeyProperty =
			DependencyProperty.Register("Key", typeof(Key), typeof(KeyboardButtonInvoke), new PropertyMetadata(Key.None));

		/// <summary>
		/// Get/set the modifier key that has to be pressed before the key is triggered.
		/// </summary>
		public ModifierKeys ModifierKey
		{
			get { return (ModifierKeys) GetValue(ModifierKeyProperty); }
			set { SetValue(ModifierKeyProperty, value); }
		}

		/// <summary>
		/// ModifierKey XAML property
		/// </summary>
		public static readonly DependencyProperty ModifierKeyProperty =
			DependencyProperty.Register("ModifierKey", typeof(ModifierKeys), typeof(KeyboardButtonInvoke), new PropertyMetadata(ModifierKeys.None));

		#endregion

		/// <summary>
		/// Keeps a reference to the target button's automation peer
		/// </summary>
		private AutomationPeer Peer { get; set; }

		/// <summary>
		/// Stores a reference to the target respecting this behavior
		/// </summary>
		private ButtonBase TargetedButton { get; set; }

		/// <summary>
		/// Called after the action is attached to an AssociatedObject.
		/// </summary>
		/// <remarks>
		/// Override this to hook up functionality to the AssociatedObject.  
		/// </remarks>
		protected override void OnAttached()
		{
			base.OnAttached();
			TargetedButton = Target;

			// Yes, both(below) are needed
			if (TargetedButton == null) return;
			// An existing peer is reused if there is one, otherwise one is created, because the
			// invoke pattern is reached only through a peer.
			Peer = FrameworkElementAutomationPeer.FromElement(TargetedButton) ?? FrameworkElementAutomationPeer.CreatePeerForElement(TargetedButton);
		}

		/// <summary>
		/// Called when the Target property changes.
		/// </summary>
		/// <param name="oldTarget">The old target.</param>
		/// <param name="newTarget">The new target.</param>
		protected override void OnTargetChanged(ButtonBase oldTarget, ButtonBase newTarget)
		{
			base.OnTargetChanged(oldTarget, newTarget);

			// Target can change after attachment, so the button and its peer are refreshed here as
			// well as in OnAttached.
			TargetedButton = newTarget;
			
			// Yes, both(below) are needed
			if (TargetedButton == null) return;
			Peer = FrameworkElementAutomationPeer.FromElement(TargetedButton) ?? FrameworkElementAutomationPeer.CreatePeerForElement(TargetedButton);
		}

		/// <summary>
		/// Executes the action when a valid key event is captured.
		/// </summary>
		/// <param name="parameter">The KeyEventArgs containing the current state of the key press.</param>
		protected override void Invoke(object parameter)
		{
			var keyArgs = parameter as KeyEventArgs;
			// Only the Control bit of Keyboard.Modifiers is compared with ModifierKey, so Shift
			// and Alt never affect the match.
			if (keyArgs != null && ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKey) && keyArgs.Key == Key)
			{
				// Key presses do nothing while the button is disabled.
				if (Peer != null && Peer.IsEnabled())
				{
					var invokeProvider = Peer.GetPattern(PatternInterface.Invoke) as IInvokeProvider;
					if (invokeProvider != null)
					{
						// Focus moves to the button first so that an editor that commits on losing
						// focus can push its value; the invoke is queued on the dispatcher so it
						// runs after that focus change.
						Peer.SetFocus();
						Dispatcher.BeginInvoke(() =>
						                       	{
						                       		if (invokeProvider != null)
						                       		{
						                       			invokeProvider.Invoke();
						                       		}
						                       	});
					}
				}
			}
		}
	}
}
