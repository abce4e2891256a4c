using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Brinotec.Client.Infrastructure.Triggers
{
	/// <summary>
	/// <para>
	/// Attempts to set focus on the target element when the trigger fires.
	/// </para>
	/// <para>
	/// When the target does not receive focus, the control named by <see cref="SecondaryTargetName"/>
	/// within the target's name scope is focused instead.
	/// </para>
	/// </summary>
	public class SetFocusTrigger : TargetedTriggerAction<Control>
	{
		#region Properties ------------------------------------------------------

		/// <summary>
		/// Gets or sets the name of the secondary control to receive focus should the primary not receive it first.
		/// </summary>
		/// <value>The <see cref="String"/> name of the control to set focus on.</value>
		[Category("SetFocus Properties")]
		public string SecondaryTargetName
		{
			get { return (string)GetValue(SecondaryTargetNameProperty); }
			set { SetValue(SecondaryTargetNameProperty, value); }
		}
		#endregion


		#region Fields ----------------------------------------------------------


		/// <summary>
		/// Identifies the SecondaryTargetName property of the SetFocusTrigger type at the <see cref="DependencyProperty" /> level.
		/// This element will recieve focus when the Target control does not.
		/// </summary>
		public static readonly DependencyProperty SecondaryTargetNameProperty =
			DependencyProperty.Register("SecondaryTargetName", typeof(string), typeof(SetFocusTrigger), null);

		#endregion


		#region Methods ---------------------------------------------------------


		/// <summary>
		/// Sets focus on the target, or on the secondary target when the target does not take focus.
		/// </summary>
		protected override void Invoke(object parameter)
		{
			// Target stays null when the target name does not resolve, and then nothing is
			// focused.
			if (Target == null) return;
			// Focus() returns false when the control cannot take focus, for example while disabled
			// or hidden; only then is the secondary tried.
			if (Target.Focus()) return;
			if (string.IsNullOrEmpty(SecondaryTargetName)) return;

			// the secondary element is looked up in the target's name scope
			var c = Target.FindName(SecondaryTargetName) as Control;
			// A missing name or an element that is not a Control is ignored, and the secondary's
			// own Focus result is not checked.
			if (c != null)
			{
				c.Focus();
			}
		}


		#endregion
	}
}
