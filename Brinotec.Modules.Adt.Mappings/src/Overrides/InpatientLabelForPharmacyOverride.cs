/*
 * Maps the InpatientLabelForPharmacy lookup onto its parameter table, with CODE serving as both
 * identifier and Code value and MEANING supplying Name.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;

using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class InpatientLabelForPharmacyOverride : IAutoMappingOverride<InpatientLabelForPharmacy>
    {
        public void Override(AutoMapping<InpatientLabelForPharmacy> mapper)
        {
            mapper.Table("INPATIENT_WARD_PARAMETERS_SOC_LABEL_FOR_PHARMACY");

            mapper.Id(x => x.Id).Column("CODE");

            mapper
            .Map(x => x.Code)
            .Column("CODE");

            mapper
            .Map(x => x.Name)
            .Column("MEANING");
        }
    }
}
