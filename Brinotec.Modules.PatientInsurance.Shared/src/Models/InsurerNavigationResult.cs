namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// The view that edits a chosen insurer and the key it opens with, and the view of a coverage
    /// that conflicts with it.
    /// </summary>
    public class InsurerNavigationResult
    {
        public string NavigationUri { get; set; }

        public string Key { get; set; }

        public string Value { get; set; }

        public string ConflictNavigationUri { get; set; }

        public string ConflictKey { get; set; }

        public string ConflictValue { get; set; }
    }
}
