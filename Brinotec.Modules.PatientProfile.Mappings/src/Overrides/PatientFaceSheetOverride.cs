/*
 * Maps PatientFaceSheet. Six properties stay out of persistence, and the health record numbers
 * load eagerly as a collection keyed by patient.
 */
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Models;
using FluentNHibernate.Automapping.Alterations;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class PatientFaceSheetOverride : IAutoMappingOverride<PatientFaceSheet>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<PatientFaceSheet> mapping)
        {
            // These six properties are never read from or written to the database, so whatever
            // values they carry must be set elsewhere.
            mapping.IgnoreProperty(x => x.ChartNumber);
            mapping.IgnoreProperty(x => x.Facility);
            mapping.IgnoreProperty(x => x.County);            
            mapping.IgnoreProperty(x => x.Subscriber);
            mapping.IgnoreProperty(x => x.PolicyNumber);
            mapping.IgnoreProperty(x => x.InsuranceName);

            // Not.LazyLoad fetches the collection together with the face sheet. CamelCaseField
            // makes NHibernate fill the camel-case backing field rather than call the property.
            mapping.HasMany(x => x.HealthRecordNumbers)
                .KeyColumn("PATIENT")
                .Access.CamelCaseField()
                .Not.LazyLoad();
        }
    }
}
