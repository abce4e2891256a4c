namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// Whether a terminal type can be chosen at sign-on.
    /// </summary>
    public class TerminalTypeSelectableAtSignon
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
