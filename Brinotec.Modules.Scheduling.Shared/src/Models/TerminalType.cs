using Brinotec.Common;

namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// A terminal type, identified by its name.
    /// </summary>
    public class TerminalType : Model<string>
    {
        public string Name { get; set; }
    }
}
