/*
 * Holds one deficiency recorded against a provider on an incomplete chart, keyed by a string Id
 * and pointing back to its parent IncompleteChartEntity.
 */
using System;
using Brinotec.Infrastructure.Domain;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Shared.Models;
namespace Brinotec.Modules.Adt.Domain.Domain
{
    public class IncompleteChartProviderEntity : Entity<string>
    {
        public virtual IncompleteChartEntity IncompleteChart { get; set; }
        public virtual Person Provider { get; set; }
        public virtual ChartDeficiency ChartDeficiency { get; set; }
        /// <summary>
        /// These values change through IncompleteChartEntity.UpdateChartDeficiency, which writes
        /// only the values supplied.
        /// </summary>
        public virtual DateTime? DateResolved { get; set; }
        public virtual DateTime? DateDelinquent { get; set; }
        public virtual DateTime? DateDeleted { get; set; }
        public virtual string DeleteReason { get; set; }
        public virtual string Comments { get; set; }
    }
}
