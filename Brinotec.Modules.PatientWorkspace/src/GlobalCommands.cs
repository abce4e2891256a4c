/*
 * Exposes one static Prism composite command, shared app-wide, with which other parts can register
 * child commands.
 */
using System.Windows;
using Microsoft.Practices.Prism.Commands;

namespace Brinotec.Modules.PatientWorkspace
{
    public static class GlobalCommands
    {
        public static CompositeCommand ClosePatientWorkspaceCommand = new CompositeCommand();
    }
}
