/*
 * Declares the automapping override for ServiceSection; the code here holds only an empty
 * constructor.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using FluentNHibernate.Mapping;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public partial class ServiceSectionOverride : IAutoMappingOverride<ServiceSection>
    {
        /// <summary>
        /// The public parameterless constructor allows the override to be instantiated by
        /// reflection.
        /// </summary>
        public ServiceSectionOverride()
        {
        }
    }
}
