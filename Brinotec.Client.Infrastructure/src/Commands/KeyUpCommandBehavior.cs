/*
 * Executes the bound command on every KeyUp of a TextBox, for any key, with whatever
 * CommandParameter is set.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Commands;

namespace Brinotec.Client.Infrastructure.Commands
{
    public class KeyUpCommandBehavior : CommandBehaviorBase<TextBox>
    {
        public KeyUpCommandBehavior(TextBox targetObject)
            : base(targetObject)
        {
            targetObject.KeyUp += (s,e) => ExecuteCommand();
        }
    }
}
