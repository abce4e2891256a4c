namespace Brinotec.Common.Models
{
    /// <summary>
    /// How an insurer is shown on screen: a code with its meaning.
    /// </summary>
    public class InsurerScreenDisplay : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
