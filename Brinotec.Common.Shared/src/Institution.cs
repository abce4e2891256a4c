namespace Brinotec.Common
{
    /// <summary>
    /// An institution (a division a user can log in to), keyed by its IEN.
    /// </summary>
    public class Institution : Model<long>
    {
        public string Name { get; set; }

        public string ShortName { get; set; }

        public string StationNumber { get; set; }
    }
}
