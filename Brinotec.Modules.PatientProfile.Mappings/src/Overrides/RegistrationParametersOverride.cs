/*
 * Describes how the registration settings record is loaded: each option property comes from a
 * column with a fixed, irregular name, and a collection of site-level mandatory-field rows hangs
 * off the record. The entity is mapped read-only, so NHibernate loads these values but issues no
 * updates for them. Each Map call only renames a column; property types still follow the
 * automapping conventions.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class RegistrationParametersOverride : IAutoMappingOverride<RegistrationParameters>
    {
        public void Override(AutoMapping<RegistrationParameters> mapping)
        {
            mapping.Table("REGISTRATION_PARAMETERS");
            // Marks the entity immutable, so NHibernate skips updates. Changing one of its
            // properties in code therefore leaves the database row unchanged.
            mapping.ReadOnly();

            // Column names must match the table exactly, including doubled underscores and mixed
            // case. A misspelled name shows up as an SQL error when rows are loaded.
            mapping.Map(x => x.TribalBloodQuantum).Column("Ask_for_TRIBAL_BLOOD_QUANTUM");
            mapping.Map(x => x.TribalEnrollmentNumber).Column("Ask_TRIBAL_ENROLLMENT_NUMBER");
            mapping.Map(x => x.OtherNames).Column("Ask_for_OTHER_NAMES");
            mapping.Map(x => x.MedicaidData).Column("Ask_for_MEDICAID_DATA");
            mapping.Map(x => x.PrivateInsuranceData).Column("Ask_for_PRIVATE_INSURANCE_DATA");
            mapping.Map(x => x.AskDirectionsToPatientsHome).Column("Ask_DIRECTIONS_TO_PAT_S_HOME");
            mapping.Map(x => x.AskForNextOfKin).Column("Ask_for_NEXT_OF_KIN");
            mapping.Map(x => x.AskForOtherTribes).Column("Ask_for_OTHER_TRIBES");
            mapping.Map(x => x.AskForAdditionalRegInfo).Column("Ask_for_ADDITIONAL_REG__INFO_");
            mapping.Map(x => x.ExtraIdentifiersToScan).Column("Add_extra_IDENTIFIERS_to_SCAN");
            mapping.Map(x => x.DeceasedPatientsInLookUps).Column("DECEASED_PATIENTS_in_lookups");
            mapping.Map(x => x.LimitedDateOfBirthEditing).Column("Limited_DOB_editing");
            mapping.Map(x => x.NewEligBicRulesImplemented).Column("New_EligBIC_Rules_implemented");
            mapping.Map(x => x.MedicaidNineMonthsOnFaceSheet).Column("Medicaid_9_mos__on_Face_Sheet");
            mapping.Map(x => x.HowManyAdditionalInfoLines).Column("Prnt_how_many_ADDIT_INFO_lines");
            mapping.Map(x => x.DisplayHouseholdNumberAndIncome).Column("Disp__HSHLDHSHLD_INC");
            mapping.Map(x => x.PrintHouseholdNumberAndIncome).Column("Prnt__HSHLDHSHLD_INC");
            mapping.Map(x => x.PrintValidationSatementOnFaceSheet).Column("PRINT_VALID_STMT_ON_FACESHEET");
            mapping.Map(x => x.DisplayHomless).Column("Disp_HOMELESS");
            mapping.Map(x => x.DisplayMigrantWorker).Column("Disp_MIGRANT_WORKER");
            mapping.Map(x => x.DisplayEthnicity).Column("Show_ethnicity_on_Page_2");
            mapping.Map(x => x.HistoricalAddressFaceSheetDisplayLimit).Column("HX_ADDRS_FACE_SHEET_DIS_LIMIT");
            mapping.Map(x => x.PrintHistoricalAddressInfo).Column("Print_HX_ADDRESS_INFO");
            mapping.Map(x => x.InsurerSequencingRequired).Column("INSURER_SEQUENCING_REQD");
            // Child rows are matched through their REGISTRATION_PARAMETERS foreign-key column and
            // loaded with a separate select. NHibernate sets the camel-case backing field, so the
            // class must have a field named mandatoryFieldsSite.
            mapping.HasMany(x => x.MandatoryFieldsSite).KeyColumn("REGISTRATION_PARAMETERS").Access.CamelCaseField().Fetch.Select();
        }
    }
}
