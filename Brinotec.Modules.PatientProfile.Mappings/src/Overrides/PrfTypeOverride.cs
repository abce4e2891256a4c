/*
 * Reads PrfType's Code from the IEN column; the rest of PrfType keeps its automapped defaults.
 */
namespace Brinotec.Modules.PatientProfile.Mappings.Overrides {
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;
    using Models;

    public class PrfTypeOverride : IAutoMappingOverride<PrfType>
    {
        public void Override(AutoMapping<PrfType> mapping)
        {
            mapping.Map(x => x.Code).Column("IEN");
        }
    }
}
