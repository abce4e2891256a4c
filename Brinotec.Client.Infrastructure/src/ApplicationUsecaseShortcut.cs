/*
 * Pairs a WPF Key with a use-case view name in two mutable public fields.
 */
using System.Windows.Input;

namespace Brinotec.Client.Infrastructure
{
    public struct ApplicationUsecaseShortcut
    {
        public Key Shortcut;
        public string UsecaseViewName;
    }
}
