namespace Brinotec.Common.Models
{
    /// <summary>
    /// The site's MAS parameters (row 1).
    /// </summary>
    public class MasParameters : Model<long>
    {
        public bool RestrictPatientRecordAccess { get; set; }
    }
}
