namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// Where a division prints its address on letters.
    /// </summary>
    public class MedicalCenterAddressLocationOnLetters
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
