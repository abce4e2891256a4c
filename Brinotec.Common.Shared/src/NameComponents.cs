namespace Brinotec.Common
{
    /// <summary>
    /// The parts of a name written as "LAST,FIRST MIDDLE SUFFIX".
    /// </summary>
    public class NameComponents
    {
        public string LastName { get; set; }

        public string FirstName { get; set; }

        public string MiddleInitial { get; set; }

        public string Suffix { get; set; }
    }
}
