/*
 * Maps waiting-list entries to their table. Each entry links to its list, patient, priority,
 * provider, resolution, reason and the users who added and removed it. The three date columns pass
 * through the CacheDateType conversion. The row id comes from a custom generator keyed on the
 * WaitingList reference.
 */
using FluentNHibernate.Mapping;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Mappers
{
    public class PatientOnWaitingListMap : ClassMap<PatientOnWaitingList>
    {
        public PatientOnWaitingListMap()
        {
            // NHibernate then writes only non-null columns on insert and only changed columns on
            // update, so unset references stay out of the SQL.
            DynamicInsert();
            DynamicUpdate();
            Table("PATIENT_9009017_1C9009017_11");
            // Id generation takes the IEN column as maxColumn and the WaitingList property as
            // keyProperty. How the numbers are derived is left to CompositeIncrementGenerator.
            Id(x => x.Id).Column("RowId").GeneratedBy.Custom(typeof(CompositeIncrementGenerator),
                y =>
                    {
                        y.AddParam("maxColumn", "IEN");
                        y.AddParam("keyProperty", "WaitingList");
                    });

            References(x => x.WaitingList).Column("WAITING_LIST");
            References(x => x.Patient).Column("PATIENT");
            References(x => x.Priority).Column("PRIORITY");
            Map(x => x.DateAddedToList).Column("DATE_ADDED_TO_LIST").CustomType(typeof(CacheDateType));
            References(x => x.UserWhoAdded).Column("USER_WHO_ADDED");
            Map(x => x.RecallDate).Column("RECALL_DATE").CustomType(typeof(CacheDateType));
            References(x => x.Provider).Column("PROVIDER");
            Map(x => x.DateRemovedFromList).Column("DATE_REMOVED_FROM_LIST").CustomType(typeof(CacheDateType));
            References(x => x.Resolution).Column("RESOLUTION");
            References(x => x.ReasonAddedToList).Column("REASON_ADDED_TO_LIST");
            References(x => x.UserWhoRemoved).Column("USER_WHO_REMOVED");
            Map(x => x.Comments).Column("COMMENTS");
        }
    }
}
