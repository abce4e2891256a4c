/*
 * Named form with a type, a report title and a Locked flag, keyed by a long ID.
 */
namespace Brinotec.Modules.Adt.Shared.Models
{
    using Brinotec.Common;

    public class AdtForms : Model<long>
    {
        #region Properties

        public string Name { get; set; }
        public AdtFormsType Type { get; set; }
        public string ReportTitle { get; set; }
        public bool Locked { get; set; }

        #endregion Properties
    }
}
