namespace Brinotec.Common.Models
{
    /// <summary>
    /// A patient wellness handout type.
    /// </summary>
    public class PwhType : Model<string>
    {
        public string Name { get; set; }
    }
}
