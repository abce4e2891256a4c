namespace Brinotec.Common.Models
{
    /// <summary>
    /// A menu option with the keys that lock it.
    /// </summary>
    public class MenuOption : Model<long>
    {
        public string Name { get; set; }

        public string LockKey { get; set; }

        public string NegativeLockKey { get; set; }
    }
}
