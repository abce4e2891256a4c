namespace Brinotec.Common.Models
{
    /// <summary>
    /// A division of the medical center and the institution it belongs to.
    /// </summary>
    public class MedicalCenterDivision : Model<string>
    {
        public string Name { get; set; }

        public Institution Institution { get; set; }
    }
}
