/*
 * Sets the inherited Key and ModifierKey so this button trigger responds to the Ctrl+Z key
 * combination.
 */
namespace Brinotec.Modules.Scheduling.Triggers
{
    using System.Windows.Input;

    using Brinotec.Client.Infrastructure.Triggers;

    public class GoToTodayInvoke : KeyboardButtonInvoke
    {
        public GoToTodayInvoke()
        {
            Key = Key.Z;
            ModifierKey = ModifierKeys.Control;
        }
    }
}
