/*
 * Maps PrfAssignment to the AG_PRF_ASSIGNMENT_VIEW view in the BMW_BSF_VW schema and names every
 * column explicitly instead of relying on conventions. Plain values use Map, the two dates go
 * through CacheDateType, Status goes through ZeroOneType, and links to other entities use
 * References.
 */
namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    using Common.Models;
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;
    using Infrastructure.NHIbernateExtensions;
    using Models;

    public class PrfAssignmentOverride : IAutoMappingOverride<PrfAssignment>
    {
        public void Override(AutoMapping<PrfAssignment> mapper)
        {
            mapper.Table("AG_PRF_ASSIGNMENT_VIEW");
            mapper.Schema("BMW_BSF_VW");
            // The view's ROWID column is the identifier, so each loaded assignment is keyed by
            // that value.
            mapper.Id(x => x.ID).Column("ROWID");
            mapper.Map(x => x.Number).Column("NUMBER");
            mapper.Map(x => x.DateTime).Column("DATETIME").CustomType(typeof(CacheDateType));
            // With NotFound.Ignore, NHibernate loads the property as null when the column names no
            // existing row, and the load does not fail; the same holds for every reference below.
            mapper.References(x => x.Action).Column("ACTION").NotFound.Ignore();
            mapper.References(x => x.EnteredBy).Column("ENTERED_BY").NotFound.Ignore();
            mapper.References(x => x.ApprovedBy).Column("APPROVED_BY").NotFound.Ignore();
            mapper.Map(x => x.HistoryComments).Column("HISTORY_COMMENTS");
            mapper.References(x => x.Patient).Column("PATIENT_NAME").NotFound.Ignore();
            mapper.References(x => x.FlagNameLocalFlag).Column("FLAG_NAME_Local_Flag").NotFound.Ignore();
            mapper.References(x => x.FlagNameNationalFlag).Column("FLAG_NAME_National_Flag").NotFound.Ignore();
            mapper.Map(x => x.Status).Column("STATUS").CustomType(typeof(ZeroOneType));
            mapper.References(x => x.OwnerSite).Column("OWNER_SITE").NotFound.Ignore();
            mapper.References(x => x.OriginatingSite).Column("ORIGINATING_SITE").NotFound.Ignore();
            mapper.Map(x => x.ReviewDate).Column("REVIEW_DATE").CustomType(typeof(CacheDateType));
            mapper.Map(x => x.AssignmentNarrative).Column("ASSIGNMENT_NARRATIVE");
            mapper.Map(x => x.Category).Column("CATEGORY");
            // FlagName is a plain column value, separate from the two flag references above.
            mapper.Map(x => x.FlagName).Column("FLAG_NAME_NAME");
        }
    }
}
