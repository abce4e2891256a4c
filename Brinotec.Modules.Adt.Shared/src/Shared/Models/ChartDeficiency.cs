/*
 * Chart deficiency keyed by a long ID, with name, synonym, grouping text and an Active flag rather
 * than Inactive.
 */
namespace Brinotec.Modules.Adt.Shared.Models
{
    using Brinotec.Common;

    public class ChartDeficiency : Model<long>
    {
        #region Properties

        public string Name { get; set; }
        public string Synonym { get; set; }
        public string Grouping { get; set; }
        public bool Active { get; set; }

        #endregion Properties
    }
}
