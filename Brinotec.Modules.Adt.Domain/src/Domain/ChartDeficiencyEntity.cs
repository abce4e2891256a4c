/*
 * Chart deficiency aggregate keyed by a long id, with a name, a synonym, a grouping and a nullable
 * active flag. AddChartDeficiency sets all four outright. ChangeChartDeficiency keeps the old
 * name, synonym or grouping when the new one is blank or null.
 */
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Domain.Domain
{
    public class ChartDeficiencyEntity : AggregateRoot<long>
    {
        public virtual string Name { get; set; }
        public virtual string Synonym { get; set; }
        public virtual ChartDeficiencyGrouping Grouping { get; set; }
        public virtual bool? Active { get; set; }

        public virtual void AddChartDeficiency(string name, string synonym, ChartDeficiencyGrouping group, bool? inactive)
        {
            Name = name;
            Synonym = synonym;
            Grouping = group;
            Active = inactive;
        }

        public virtual void ChangeChartDeficiency(string name, string synonym, ChartDeficiencyGrouping group, bool? inactive)
        {
            if (!string.IsNullOrWhiteSpace(name)) Name = name;
            if (!string.IsNullOrWhiteSpace(synonym)) Synonym = synonym;
            if (group != null) Grouping = group;
            // Active is replaced even when the argument is null, unlike the three fields above, so
            // a caller that means to keep the flag must pass its current value.
            Active = inactive;
        }
    }

}
